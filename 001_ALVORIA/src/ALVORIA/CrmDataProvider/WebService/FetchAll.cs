/*
 * Reads further pages of a FetchXML query until the server reports no more, and merges them into
 * the first response. Each HandleFetchPaging overload calls its handler once and asks a
 * FetchResultHasMoreRecords overload for a paging cookie and page number. It then rewrites the
 * root opening tag of the query with those values and calls the handler again, in a loop. The
 * rewritten query is written back onto the passed request each time, so afterwards the caller's
 * request holds the last page's query. One overload merges entity lists; the other splices raw
 * result XML text.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Xml;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class FetchAll
    {
		/// <summary>
		/// Each thread has its own copy of this flag. A thread-static initializer runs on only one
		/// thread, but every thread still starts at false because that is the default.
		/// </summary>
		[ThreadStatic]
		public static bool FetchXML_FetchAllRecords = false;

		static FetchAll()
		{

		}

		/// <summary>
		/// Reports on whether a supplied results payload has more records
		/// than can be contained in a single page of results, and returns the
		/// parsed paging cookie in a tuple.
		/// </summary>
		public static Tuple<bool, int, string> FetchResultHasMoreRecords(ExecuteFetchResponse resp)
        {
            // Any failure here falls through to the false result, so bad paging data ends paging
            // quietly instead of throwing. Failures include a result with no '>', a missing
            // attribute, cookie text that is not XML, or a page that is not a number.
            try
            {
                // Keeps only the root opening tag of the result text; for <a b="1"><x/></a> this
                // is <a b="1">. A fixed ending is appended when it is missing, so the fragment can
                // be loaded as XML.
                var page = resp.FetchXmlResult.Substring(0, resp.FetchXmlResult.IndexOf('>') + 1);
                if (!page.EndsWith(dx.ars(-1282979289))) page += dx.ars(-1282979284);
                XmlDocument fetch = new XmlDocument();
                fetch.LoadXml(page);
                // Paging data is read only when a root attribute holds one fixed value; otherwise
                // the method reports no more records.
                if (fetch.FirstChild.Attributes[dx.ars(-1282979325)].Value == dx.ars(-1282620469))
                {
                    // The cookie attribute itself holds XML text, which is parsed as a second
                    // document whose first node carries the page number.
                    var pageCookie = fetch.FirstChild.Attributes["paging-cookie"].Value;
                    XmlDocument pageInfo = new XmlDocument();

                    pageInfo.LoadXml(pageCookie);
                    var pageNumber = int.Parse(pageInfo.FirstChild.Attributes["page"].Value);
                    // Returns the re-serialised cookie document rather than the raw attribute
                    // text.
                    return new Tuple<bool, int, string>(true, pageNumber, pageInfo.OuterXml);
                }

            }
            catch
            {
            }
            return new Tuple<bool, int, string>(false, -1, null);
        }

        /// <summary>
        /// Gives the same report for an EntityCollection. It relies on the MoreRecords flag and
        /// returns PagingCookie unchanged, parsing it only to get the page number.
        /// </summary>
        public static Tuple<bool, int, string> FetchResultHasMoreRecords(EntityCollection resp)
        {
            try
            {
                if (resp.MoreRecords)
                {
                    var pageCookie = resp.PagingCookie;

                    XmlDocument pageInfo = new XmlDocument();

                    pageInfo.LoadXml(pageCookie);
                    var page = int.Parse(pageInfo.FirstChild.Attributes["page"].Value);
                    return new Tuple<bool, int, string>(true, page, resp.PagingCookie);
                }

            }
            catch
            {
            }
            return new Tuple<bool, int, string>(false, -1, null);
        }


        /// <summary>
        /// Pages a FetchExpression by calling the handler again with an edited query, appending
        /// each page's entities to the first collection, which is returned. With
        /// supressPagingCookie set, any paging-cookie attribute is removed and none is added, so
        /// only the page number advances.
        /// </summary>
        public static EntityCollection HandleFetchPaging(FetchExpression request, Func<QueryBase, EntityCollection> handler, bool supressPagingCookie = false)
        {
            // The first call sits outside the try, so its failures reach the caller, and
            // failures on later pages are passed on to the caller as well.
            var retVal = handler.Invoke(request);
            try
            {
                var nextPageParams = FetchResultHasMoreRecords(retVal);
                if (!nextPageParams.Item1)
                {
                    return retVal;
                }
                var fetch = request.Query;
                while (nextPageParams.Item1)
                {
                    // Cuts out the root opening tag and records its length so the rest of the
                    // query can be re-attached. The tag is then closed so it loads as a document.
                    var frag = fetch.Substring(0, fetch.IndexOf('>') + 1);
                    var len = frag.Length;
                    frag += "</fetch>";
                    var fetchDoc = new XmlDocument();
                    fetchDoc.LoadXml(frag);

                    if (fetchDoc.FirstChild.Attributes["paging-cookie"] == null)
                    {
                        if (!supressPagingCookie)
                        {
                            var cook = fetchDoc.CreateAttribute("paging-cookie");
                            fetchDoc.FirstChild.Attributes.Append(cook);
                        }
                    }
                    else
                    {
                        if (supressPagingCookie)
                        {
                            fetchDoc.FirstChild.Attributes.Remove(fetchDoc.FirstChild.Attributes["paging-cookie"]);
                        }
                    }

                    // The page starts as the cookie's page, but an existing page attribute on the
                    // query takes over. With cookie page 1 and no attribute, the query gets
                    // page="2"; the next pass reads 2 from the query and writes 3.
                    int page = nextPageParams.Item2;
                    if (fetchDoc.FirstChild.Attributes["page"] == null)
                    {
                        fetchDoc.FirstChild.Attributes.Append(fetchDoc.CreateAttribute("page"));
                    }
                    else
                    {
                        page = int.Parse(fetchDoc.FirstChild.Attributes["page"].Value);
                    }

                    if (!supressPagingCookie)
                    {
                        fetchDoc.FirstChild.Attributes["paging-cookie"].Value = nextPageParams.Item3;
                    }
                    fetchDoc.FirstChild.Attributes["page"].Value = (page + 1).ToString();
                    var iii = fetchDoc.OuterXml;
                    // Dropping the last 8 characters removes the "</fetch>" added above, leaving
                    // the rewritten opening tag, which is joined to the original query after its
                    // old opening tag.
                    fetch = iii.Substring(0, iii.Length - 8) + fetch.Substring(len);
                    request.Query = fetch;
                    var resp = handler.Invoke(request);
                    // Entities from every later page are added to the first page's collection, so
                    // the first response's other fields describe page one only.
                    retVal.Entities.AddRange(resp.Entities);
                    nextPageParams = FetchResultHasMoreRecords(resp);
                }
            }
            catch
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
            return retVal;
        }


        /// <summary>
        /// Pages an ExecuteFetchRequest the same way, always setting the paging cookie, but merges
        /// by splicing text instead of entity lists. The handler must return an
        /// ExecuteFetchResponse, or the cast throws.
        /// </summary>
        public static ExecuteFetchResponse HandleFetchPaging(ExecuteFetchRequest request, Func<OrganizationRequest, OrganizationResponse> handler)
        {
            var retVal = (ExecuteFetchResponse)handler.Invoke(request);
            try
            {
                var nextPageParams = FetchResultHasMoreRecords(retVal);
                if (!nextPageParams.Item1)
                {
                    return retVal;
                }
                var fetch = request.FetchXml;
                var oldpaging = new System.Text.StringBuilder();
                // Copies the first result without its last 12 characters, leaving it open for the
                // content of later pages.
                oldpaging.Append(retVal.FetchXmlResult, 0, retVal.FetchXmlResult.Length - 12);

                while (nextPageParams.Item1)
                {
                    var frag = fetch.Substring(0, fetch.IndexOf('>') + 1);
                    var len = frag.Length;
                    frag += "</fetch>";
                    var fetchDoc = new XmlDocument();
                    fetchDoc.LoadXml(frag);

                    if (fetchDoc.FirstChild.Attributes["paging-cookie"] == null)
                    {
                        var cook = fetchDoc.CreateAttribute("paging-cookie");
                        fetchDoc.FirstChild.Attributes.Append(cook);
                    }

                    int page = nextPageParams.Item2;
                    if (fetchDoc.FirstChild.Attributes["page"] == null)
                    {
                        fetchDoc.FirstChild.Attributes.Append(fetchDoc.CreateAttribute("page"));
                    }
                    else
                    {
                        page = int.Parse(fetchDoc.FirstChild.Attributes["page"].Value);
                    }

                    fetchDoc.FirstChild.Attributes["paging-cookie"].Value = nextPageParams.Item3;
                    fetchDoc.FirstChild.Attributes["page"].Value = (page + 1).ToString();
                    var iii = fetchDoc.OuterXml;
                    fetch = iii.Substring(0, iii.Length - 8) + fetch.Substring(len);
                    request.FetchXml = fetch;
                    var resp = (ExecuteFetchResponse)handler.Invoke(request);
                    // Each later page contributes only the text between its opening root tag and
                    // its last 12 characters, so its records join under the first page's root tag.
                    var newpag = resp.FetchXmlResult.IndexOf('>') + 1;
                    oldpaging.Append(resp.FetchXmlResult, newpag, resp.FetchXmlResult.Length - newpag - 12);
                    nextPageParams = FetchResultHasMoreRecords(resp);
                }
                // A fixed ending is appended to close the combined text.
                oldpaging.Append(@dx.ars( -1282979284));
                // The combined XML is only stored once the loop ends. Any failure is passed on to
                // the caller.
                retVal.Results["FetchXmlResult"] = oldpaging.ToString();
            }
            catch
            {
                throw;
            }
            return retVal;
        }
    }
}
