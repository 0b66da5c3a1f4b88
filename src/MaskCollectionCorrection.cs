using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MaskCollectionCorrection
{
    /// <summary>
    /// Static, so every instance shares one table; null until assigned.
    /// </summary>
    static Dictionary<string, int> fe;
}
