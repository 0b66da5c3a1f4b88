/*
 * Fades the alpha of every vertex colour in a given Mesh, linearly over time01, from the alpha
 * read at reinit to fadeTo; the target GameObject is not used.
 */
using UnityEngine;

namespace EvbeLio {
    public class FadeMesh : Action {
        public float fadeTo = 1.0f;
        private float _fadeStart = 1.0f;
        private Mesh _mesh;
        public FadeMesh(float duration, float fadeTo_, Mesh mesh) : base() {
            _duration = duration;
            _mesh = mesh;
            fadeTo = fadeTo_;
        }
        
        public override void reinit(GameObject target) {
            base.reinit(target);
            Color [] colors = _mesh.colors;
            // A mesh with no vertex colours keeps the previous _fadeStart, which is 1 before any
            // reinit.
            if (colors.Length >= 1) {
                _fadeStart = colors[0].a;
            }
        }
        
        public override void update(GameObject target) {
            // For example, start 1, fadeTo 0 and time01 0.25 give alpha 0.75.
            setOpacity(_mesh, (fadeTo - _fadeStart) * time01 + _fadeStart);
        }
        
        public static void setOpacity(Mesh mesh, float a) {
            // Mesh.colors returns a copy, so the array is edited and then assigned back.
            Color [] colors = mesh.colors;
            for (int i = 0; i < colors.Length; i ++) {
                colors[i].a = a;
            }
            mesh.colors = colors;
        }
    }
}
