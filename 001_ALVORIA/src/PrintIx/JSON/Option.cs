/*
 * Describes one option read from JSON: its name, its type, its height and width as whole numbers,
 * and flags for continuous feed and default.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class Option
    {
        /// <summary>
        /// Sizes are ints, so a size missing from the JSON reads as 0.
        /// </summary>
        private int _heightMicrons;
        private int _widthMicrons;
        private string _name;
        private bool _isContinuousFeed;
        /// <summary>
        /// isDefault and default are separate JSON members read into separate flags, and neither is
        /// derived from the other.
        /// </summary>
        private bool _isDefault;
        private string _type;
        private bool _default;

        [DataMember(Name = "heightMicrons")]
        public int HeightMicrons { get => _heightMicrons; set => _heightMicrons = value; }
        [DataMember(Name = "widthMicrons")]
        public int WidthMicrons { get => _widthMicrons; set => _widthMicrons = value; }
        [DataMember(Name = "name")]
        public string Name { get => _name; set => _name = value; }
        [DataMember(Name = "isContinuousFeed")]
        public bool IsContinuousFeed { get => _isContinuousFeed; set => _isContinuousFeed = value; }
        [DataMember(Name = "isDefault")]
        public bool IsDefault { get => _isDefault; set => _isDefault = value; }
        [DataMember(Name = "type")]
        public string Type { get => _type; set => _type = value; }
        [DataMember(Name = "default")]
        public bool Default { get => _default; set => _default = value; }
    }
}
