// Stand-in for the Unity engine's LayerMask (not the engine): a 32-bit layer mask and the project's layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's built-in layers and the project's own (its layer settings: 9 and 10 as the game's code names them).
        static readonly string[] layerNames = new string[32];

        static LayerMask()
        {
            layerNames[0] = "Default";
            layerNames[1] = "TransparentFX";
            layerNames[2] = "Ignore Raycast";
            layerNames[4] = "Water";
            layerNames[5] = "UI";
            layerNames[9] = "puzzleGameboardView";
            layerNames[10] = "puzzleSideListView";
        }

        int mask;

        public int value { get => mask; set => mask = value; }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < layerNames.Length; i++)
                if (layerNames[i] != null && layerNames[i] == layerName) return i;
            return -1;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] ?? "" : "";

        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (string n in names)
            {
                int l = NameToLayer(n);
                if (l >= 0) m |= 1 << l;
            }
            return m;
        }
    }
}
