namespace SOLNOTEC.SDK.Extension
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// number buttons named after item and their place, counting from 1: "Mode 1" to "Mode 10".
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList
    {
        public readonly int Geometry;
        public readonly string CoverType;
        public readonly int Size;
        public readonly string Item;
        public readonly List<string> Buttons;

        public CPLLCSDKExtensionUIButtonList(int geometry, string coverType, int size, string item, int number)
        {
            Geometry = geometry;
            CoverType = coverType;
            Size = size;
            Item = item;
            Buttons = Enumerable.Range(1, number).Select(i => $"{item} {i}").ToList();
        }
    }
}
