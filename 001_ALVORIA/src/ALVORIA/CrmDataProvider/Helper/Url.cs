namespace ALVORIA.CrmDataProvider.Helper {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides an URL parsing helper class. Can be used to generate URL strings.
    /// </summary>
    /// <remarks>This class is currently a bit simpler, taking into account only http(s) protocol.</remarks>
    public class Url {
        private Dictionary<string, string> parameters;
        private string baseUrl;
        private string originalUrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="Url"/> class from the specified string URL.
        /// </summary>
        /// <param name="inUrl">The string URL.</param>
        /// <exception cref="ArgumentException">The passed url string is invalid.</exception>
        public Url(string inUrl)
        {
            this.Parameters = new Dictionary<string, string>();

            this.originalUrl = inUrl;

            // Empty pieces are dropped, so "a??b" still gives two parts, "base?" gives no
            // parameters, and "?x=1" makes "x=1" the base.
            string[] split = inUrl.Split(new[] { '?' }, StringSplitOptions.RemoveEmptyEntries);

            this.BaseURL = split[0];

            if (split.Length == 2)
            {
                string[] parameterSplit = split[1].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in parameterSplit)
                {
                    // Empty pieces are dropped here too: "k=" and "k" both get an empty value,
                    // "=v" becomes key "v", and in "k=a=b" only "a" is kept.
                    string[] parameterKeyValue = item.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parameterKeyValue.Length == 1)
                    {
                        // A repeated key makes Add throw ArgumentException, in either branch.
                        this.Parameters.Add(parameterKeyValue[0], string.Empty);
                    }
                    else
                    {
                        this.Parameters.Add(parameterKeyValue[0], parameterKeyValue[1]);
                    }
                }
            }
            else if (split.Length > 2)
            {
                // Only a second non-empty "?" section lands here; doubled "??" does not.
                throw new ArgumentException("The passed URL isn't properly formed (multiple ?s in it => multiple params?");
            }
        }

        /// <summary>
        /// URL parameter collection.
        /// </summary>
        public Dictionary<string, string> Parameters
        {
            get { return this.parameters; }
            set { this.parameters = value; }
        }

        /// <summary>
        /// String URL base (no parameters or protocol).
        /// </summary>
        public string BaseURL
        {
            get { return this.baseUrl; }
            set { this.baseUrl = value; }
        }

        /// <summary>
        /// Creates an url from a relative source url.
        /// </summary>
        /// <param name="inRelativeUrl">The IFD usable relative URL.</param>
        /// <param name="inConnection">The connection to use for the conversion.</param>
        /// <param name="forceIFD">Whether to enforce IFD option rather then OnPremise.</param>
        /// <returns>The <see cref="Url"/>.</returns>
        public static Url CreateUrlFromRelativeSource(string inRelativeUrl, ManagedConnection inConnection, bool forceIFD = false)
        {
            // Make sure the URL is formed correctly as an absolute path.
            if (!inRelativeUrl.StartsWith("/"))
            {
                // This makes the path join the server part with a slash rather than run straight
                // into it.
                inRelativeUrl = "/" + inRelativeUrl;
            }

            // Surface an OrganizationDataService accessible value.
            string serverOrganizationName = inConnection.InitParameters.AccessibleCrmServerNameWithOrganisationOverrideWithCrossCheck(forceIFD);

            // prepare final URL
            string baseUrlPath = serverOrganizationName + inRelativeUrl;

            return new Url(baseUrlPath);
        }

        /// <summary>
        /// Overrides the default object string parser.
        /// </summary>
        /// <returns>The proper URL string.</returns>
        public override string ToString()
        {
            // BaseUrl is a required parameter
            string returnUrl = this.BaseURL;

            // append parameters
            if (this.Parameters.Count > 0)
            {
                returnUrl += "?";

                foreach (KeyValuePair<string, string> kvp in this.Parameters)
                {
                    returnUrl += kvp.Key + "=" + kvp.Value + "&";
                }

                // TrimEnd drops the joiner after the last pair; a pair with an empty value keeps
                // its "=", as in "k=".
                returnUrl = returnUrl.TrimEnd('&');
            }

            // Uri needs an absolute address, so a relative BaseURL throws UriFormatException here;
            // the text returned is Uri's form, not the raw concatenation.
            var uri = new Uri(returnUrl);

            return uri.ToString();
        }

        /// <summary>
        /// Provides encoded, final URL string.
        /// </summary>
        /// <returns>A URL string.</returns>
        public string ToEncodedString()
        {
            // BaseUrl is a required parameter
            string returnUrl = this.BaseURL;

            // append parameters
            if (this.Parameters.Count > 0)
            {
                returnUrl += "?";
                bool authentication = false;
                bool isBuiltInMembershipRequest = false;
                int count = 0;

                // Pairs go into the braced block only after both a "userid" or "username" key and
                // a "password" key have been seen. Flags are set after a pair is written, so those
                // keys stay plain, and the ordinal, case-sensitive compare ignores "UserId".
                foreach (KeyValuePair<string, string> kvp in this.Parameters)
                {
                    if (authentication == false || isBuiltInMembershipRequest == false)
                    {
                        returnUrl += kvp.Key + "=" + kvp.Value + "&";
                    }
                    else
                    {
                        count++;

                        if (count == 1)
                        {
                            // Should not use ?& for simple forms authentication.
                            if (!returnUrl.EndsWith("&"))
                            {
                                returnUrl += "&";
                            }

                            returnUrl += "{S:&";
                        }

                        returnUrl += kvp.Key + "=" + kvp.Value + "&";
                    }

                    if (kvp.Key.Equals("userid") || kvp.Key.Equals("username"))
                    {
                        authentication = true;
                    }

                    if (kvp.Key.Equals("password"))
                    {
                        isBuiltInMembershipRequest = true;
                    }
                }

                if (count > 0)
                {
                    returnUrl = returnUrl.Remove(returnUrl.Length - 1) + "}&";
                }
            }

            // Example: userid=u, password=p, a=1, b=2 builds
            // "base?userid=u&password=p&{S:&a=1&b=2}&", and removing from the last "}&" leaves
            // "...{S:&a=1&b=2".
            if (returnUrl.EndsWith("}&"))
            {
                int sPosition = returnUrl.LastIndexOf("}&");
                returnUrl = returnUrl.Remove(sPosition);
            }

            return returnUrl;
        }
    }
}
