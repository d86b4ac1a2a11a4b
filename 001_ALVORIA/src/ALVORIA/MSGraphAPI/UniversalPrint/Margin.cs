/*
 * Holds four integer margins keyed "top", "bottom", "left" and "right". The class has no
 * conversion method of its own, so reading or writing it needs a serializer from outside the
 * class.
 */
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract()]
    public class Margin
    {
        /// <summary>
        /// A key absent from the JSON leaves its margin at 0, which cannot be told apart from an
        /// explicit zero. No sign or range check is made, so negative values are stored as given.
        /// </summary>
        private int topValue;

        private int bottomValue;

        private int leftValue;

        private int rightValue;

        [DataMember]
        public int top
        {
            get
            {
                return topValue;
            }
            set
            {
                topValue = value;
            }
        }

        [DataMember]
        public int bottom
        {
            get
            {
                return bottomValue;
            }
            set
            {
                bottomValue = value;
            }
        }

        [DataMember]
        public int left
        {
            get
            {
                return leftValue;
            }
            set
            {
                leftValue = value;
            }
        }

        [DataMember]
        public int right
        {
            get
            {
                return rightValue;
            }
            set
            {
                rightValue = value;
            }
        }
    }
}
