using System.Collections.Generic;

namespace NORVIRA
{
    /// <summary>
    /// The "__deferred" object of a SharePoint REST (verbose OData) reply: the link under which a
    /// navigation property can be fetched. Deferred2 ... Deferred10 are the same shape under the
    /// names the reply classes give their properties.
    /// </summary>
    public class Deferred
    {
        public string uri { get; set; }
    }

    public class Deferred2 : Deferred { }
    public class Deferred3 : Deferred { }
    public class Deferred4 : Deferred { }
    public class Deferred5 : Deferred { }
    public class Deferred6 : Deferred { }
    public class Deferred7 : Deferred { }
    public class Deferred8 : Deferred { }
    public class Deferred9 : Deferred { }
    public class Deferred10 : Deferred { }

    /// <summary>Deferred link to a field's localized descriptions.</summary>
    public class DescriptionResource
    {
        public Deferred2 __deferred { get; set; }
    }

    /// <summary>The "d" object of a field list reply: one FieldResult per column.</summary>
    public class DFields
    {
        public List<FieldResult> results { get; set; }
    }

    /// <summary>
    /// The "d" object of a reply: one item (its metadata and properties) or, for collections, the
    /// items under "results"; the context-info reply carries GetContextWebInformation.
    /// </summary>
    public class ResultEnvelope
    {
        public Metadata __metadata { get; set; }

        public string Id { get; set; }

        public string ServerRelativeUrl { get; set; }

        public string vti_x005f_listname { get; set; }

        public List<Result> results { get; set; }

        public GetContextWebInformation GetContextWebInformation { get; set; }

        public int CheckOutType { get; set; }
    }
}
