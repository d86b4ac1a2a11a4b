/*
 * Carries one snapshot of metadata-load progress: a percentage for the current item and for the
 * whole load, the item's name, what kind of data is loading and from which source, a status, and
 * timing text. Finished and Partial build a new snapshot from an earlier one and leave the earlier
 * one unchanged, while the Set and Add methods change an instance in place. LocalizedLabel lets
 * one static subscriber supply the display text, and falls back to ToFormattedString when nobody
 * has subscribed.
 */
using System.Text;

namespace ALVORIA.CrmDataProvider.MetaData
{
    public class AsyncLoaderInfo
    {
        public enum LoadStatus { InProgress, Finished }
        public enum eLocalizeableID
        {
            None,
            CHECKCACHE,
            VERIFYCACHE,
            LOADSINGLEENTITY,
            UPDATE,
            LOAD
        }
        public enum DataType { Entity, Attributes, Relationships }
        public enum DataSource { DiskCache, CrmCache, Crm }

        /// <summary>
        /// LocalizeableID starts as None and ElapsedTime and RemainingTime start as null, because
        /// they are not set here; Successfull starts true.
        /// </summary>
        public AsyncLoaderInfo()
        {
            ItemName = "";
            ItemPercentage = 0;
            OverallPercentage = 0;
            Status = AsyncLoaderInfo.LoadStatus.InProgress;
            Successfull = true; 
            LoadingType = AsyncLoaderInfo.DataType.Entity;
            LoadingFrom = AsyncLoaderInfo.DataSource.DiskCache;
            UpdatePercentageInterval = 5; 
        }

        public delegate string RequestTranslation(AsyncLoaderInfo sender);
        /// <summary>
        /// The event is static, so a handler serves every instance; with several handlers attached,
        /// the invocation returns the result of the last one.
        /// </summary>
        public static event RequestTranslation OnRequestTranslation; 

        public int UpdatePercentageInterval { get; set; }
        /// <summary>
        /// The three setters are internal, so code outside the assembly changes these values only
        /// through SetOverallPercentage, SetStepPercentage and AddInformation.
        /// </summary>
        public int OverallPercentage { get; internal set; }
        public int ItemPercentage { get; internal set; }
        public string ItemName { get; internal set; }
        public DataType LoadingType { get; set; }
        public DataSource LoadingFrom { get; set; }
        public LoadStatus Status { get; set; }
        public bool Successfull { get; set; }
        public eLocalizeableID LocalizeableID { get; set; }
        public string ElapsedTime { get; set; }
        public string RemainingTime { get; set; }

        public string LocalizedLabel
        {
            get
            {
                if (OnRequestTranslation != null)
                    return OnRequestTranslation(this);
                return ToFormattedString();
            }
        }

        /// <summary>
        /// With an initial snapshot, the name, type, source, id and timing text are copied and both
        /// percentages are forced to 100; Successfull comes from the constructor and is true
        /// whatever the initial value was. Without one, the name stays empty.
        /// </summary>
        public static AsyncLoaderInfo Finished(AsyncLoaderInfo initial = null)
        {
            AsyncLoaderInfo result = new AsyncLoaderInfo();
            if (initial != null)
            {
                result.ItemName = initial.ItemName;
                result.LoadingType = initial.LoadingType;
                result.LoadingFrom = initial.LoadingFrom;
                result.LocalizeableID = initial.LocalizeableID;
                result.ElapsedTime = initial.ElapsedTime;
                result.RemainingTime = initial.RemainingTime;
                result.ItemPercentage = 100;
                result.OverallPercentage = 100;
                result.Status = LoadStatus.Finished; 
            }
            else
            {
                result.LoadingType = DataType.Entity;
                result.LoadingFrom = DataSource.DiskCache;
                result.ItemPercentage = 100;
                result.OverallPercentage = 100;
                result.Status = LoadStatus.Finished; 
            }
            return result; 
        }

        /// <summary>
        /// The initial snapshot must not be null. LocalizeableID, the timing text and Successfull
        /// are not copied, so they reset to the constructor defaults; for example, overall 40 and
        /// item 10 with inItemPercentage 75 gives item 75 and overall 40.
        /// </summary>
        public static AsyncLoaderInfo Partial(AsyncLoaderInfo initial, int inItemPercentage)
        {
            AsyncLoaderInfo result = new AsyncLoaderInfo();
            result.ItemName = initial.ItemName;
            result.LoadingType = initial.LoadingType;
            result.LoadingFrom = initial.LoadingFrom;
            result.ItemPercentage = inItemPercentage;
            result.OverallPercentage = initial.OverallPercentage;
            result.Status = initial.Status; 
            return result; 
        }

        /// <summary>Sets the progress of the current step.</summary>
        public void SetStepPercentage(int inPercentage)
        {
            ItemPercentage = inPercentage;
        }

        /// <summary>Sets the progress of the whole load.</summary>
        public void SetOverallPercentage(int inPercentage)
        {
            OverallPercentage = inPercentage;
        }

        /// <summary>Names what is being worked on now.</summary>
        public void AddInformation(string inInformation)
        {
            // A null becomes an empty string, so the PadRight call in ToFormattedString cannot
            // fail on a null name.
            ItemName = inInformation ?? "";
        }

        public override string ToString()
        {
            return ItemPercentage + " * " + OverallPercentage + " *********** " + ItemName + " * " + LoadingFrom + " * " + LoadingType + " * " + Status; 
        }
        public string ToFormattedString()
        {
            int overallPercent = OverallPercentage;
            StringBuilder result = new StringBuilder();
            // The "000" format pads to three digits, so 7 prints as 007 and 100 as 100.
            result.AppendLine("Loading MetaData " + overallPercent.ToString("000") + "% Completed.");
            // PadRight only pads to 40 characters and does not cut longer names.
            result.AppendLine("Currently Working On: \t" + ItemName.PadRight(40));
            result.AppendLine("Loading Data From: \t" + LoadingFrom);
            return result.ToString(); 
        }
    }
}
