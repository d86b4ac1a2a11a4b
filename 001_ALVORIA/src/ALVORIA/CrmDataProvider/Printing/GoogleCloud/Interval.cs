/*
 * Page interval option whose key and display text are both its two bounds joined by a hyphen.
 */
namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class Interval : SimpleOption
    {
        private int _start;
        private int _end;
        

        public int start
        {
            get
            {
                return this._start;
            }
            set
            {
                this._start = value;
            }
        }
        public int end
        {
            get
            {
                return this._end;
            }
            set
            {
                this._end = value;
            }
        }
        /// <summary>
        /// Computed on each read, not stored: start 2 and end 5 give "2-5". Unset bounds default to
        /// 0 and give "0-0".
        /// </summary>
        public override string DataKey
        {
            get
            {
                return (start+"-"+end);
            }
        }
        public override string DisplayName
        {
            get
            {
                return (start + "-" + end);
            }
        }
    }
}
