using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

using Newtonsoft.Json.Linq;
using ALVORIA.CrmDataProvider.Helper;

using Task = System.Threading.Tasks.Task;

namespace CrmDataProvider.GoogleCloudPrinting.GoogleCloud
{
    /// <summary>
    /// A 'singleton' class to handle Google Authorization Tokens in behalf of a 'software' using the GoogleCloudPrinting functionality e.g. a WebPortal.
    /// </summary>
    public class TokenManager
    {
        /// <summary>
        /// Exception to be thrown in the case that no valid refresh or access token exists and an authorization code is needed.
        /// </summary>
        public class AuthorizationCodeRequiredException : Exception
        {
            /// <summary>
            /// An Authorization code is missing.
            /// </summary>
            /// <param name="authCodeRequestUrl">The URL which needs to be called to get a valid authorization code.</param>
            public AuthorizationCodeRequiredException(string authCodeRequestUrl) : base("An Authorization Code is required for Authenthication")
            {
                AuthorizationCodeUrl = authCodeRequestUrl;
            }

            private string _authorizationCodeUrl;
            /// <summary>
            /// The URL which needs to be called to get a valid authorization code.
            /// </summary>
            public string AuthorizationCodeUrl { get => _authorizationCodeUrl; set => _authorizationCodeUrl = value; }
        }

        /// <summary>
        /// The redirect URL for a Google WebPortal
        /// </summary>
        private static string redirectUriWeb;
        /// <summary>
        /// Retrieve the URL which needs to be called to get a valid authorization code.
        /// </summary>
        /// <returns>The request URL that needs to be called</returns>
        public string AuthCodeRequestUrl(string googleAccount)
        {
            // Outside a web request a local path is returned; inside one, the Google consent URL
            // is built with offline access and a forced prompt so a refresh token is issued every
            // time.
            if (HttpContext.Current == null)
                return "/auth/_?hl=en-GB&uid=" + googleAccount;
            return
                "https://accounts.google.com/o/oauth2/auth?client_id=YOUR_WEB_CLIENT_ID&scope=https://www.googleapis.com/auth/cloudprint&response_type=code&approval_prompt=force&access_type=offline&redirect_uri=" +
                RedirectUriWeb +
                "?code=" + googleAccount +
                "&uid=" + googleAccount;
        }

        /// <summary>
        /// A singleton
        /// </summary>
        private TokenManager()
        {
            tokensByMail = new Dictionary<string, Tokens>();
        }
        /// <summary>
        /// Gets or sets the RedirectUriWeb
        /// </summary>
        public static string RedirectUriWeb
        {
            get { return redirectUriWeb; }
            set { redirectUriWeb = value; }
        }

        // Create the only instance
        private static TokenManager instance;

        /// <summary>
        /// The token settings have changed in some way and consequently a clone of the TokenSettings may need to be persisted.
        /// </summary>
        public class TokenSettingChangedEventArgs
        {
            private string newTokenSettings;
            public TokenSettingChangedEventArgs(string newTokenSettings)
            {
                NewTokenSettings = newTokenSettings;
            }

            public string NewTokenSettings { get => newTokenSettings; set => newTokenSettings = value; }
        }

        /// <summary>
        /// Event raised after the token settings have changed in some way and consequently a clone of the TokenSettings is persisted.
        /// </summary>
        public event TokenEventHandler TokenSettingsChanged;
        /// <summary>
        /// Event raised when a new authorizationCode resolves to another Google Account than previously retrieved tokens has been associated with.
        /// </summary>
        public event UserMailChangedHandler UserMailChanged;

        /// <summary>
        /// The eventhandler used for event TokenSettingsChanged
        /// </summary>
        /// <param name="sender">The object that triggers the event.</param>
        /// <param name="e">The eventdata of object e.g. New tokens</param>
        public delegate void TokenEventHandler(object sender, TokenSettingChangedEventArgs e);
        /// <summary>
        /// The eventhandler used for event UserMailChanged
        /// </summary>
        /// <param name="sender">The object that triggers the event.</param>
        /// <param name="e">The eventdata of object e</param>
        public delegate void UserMailChangedHandler(object sender, UserMailChangedEventArgs e);

        public class UserMailChangedEventArgs
        {
            private string userName;
            private string userMail;
            public UserMailChangedEventArgs(string userName, string userMail)
            {
                UserName = userName;
                UserMail = userMail;
            }

            public string UserName { get => userName; set => userName = value; }
            public string UserMail { get => userMail; set => userMail = value; }
        }

        /// <summary>
        /// Get or set the tokenSettings. The tokenSettings represent a clone of the 'Manager' e.g. the tokens and their token-expiration.
        /// </summary>
        /// <remarks>
        /// When the tokenSettings are re-set; the applied token settings must be persisted to assure recycling of tokens between two isolated runs of this software(i.e. the software shuts down and starts up again.)
        /// The tokenSettings represent a (state) that must be persistable e.g. after a shut down of the program IF tokens are to be used instead of ordering new one time token(s)for each and every software run.
        /// </remarks>
        public string TokenSettings
        {
            get
            {
                // Return it back, base64 Encoded
                return Convert.ToBase64String(Encoding.Unicode.GetBytes(ToString() ?? string.Empty));
            }
            set
            {
                // Equal values are ignored, so assigning the value just read back from the getter
                // does not rebuild the dictionary. Note that the getter returns Base64 while
                // ToString returns raw XML, so this comparison matches only when both are null.
                if (this.ToString() != value)
                {
                    // Treat empty string as an initialisation
                    if (string.IsNullOrEmpty(value))
                        InitialiseTokensXmlData();
                    else // Decode the Base64 encoded XML
                    {
                        // Convert back to XML / ordinary string
                        string xval = Encoding.Unicode.GetString(Convert.FromBase64String(value));
                        // Create new XmlDocument
                        tokensXmlData = new XmlDocument();
                        // Load the restored XML sub-tree
                        tokensXmlData.LoadXml(xval);
                        // Find the Tokens section
                        tokensXmlNode_Tokens = XmlHelper.FindNode(XmlNodeNames.Tokens, tokensXmlData.ChildNodes);
                    }

                    // Then repopulate the dictionary
                    tokensByMail.Clear();
                    // Scan for new tokens to re-populate the dictionary.
                    foreach (XmlNode google in tokensXmlNode_Tokens.ChildNodes)
                    {
                        // Mail nodes without a mail attribute are skipped; a duplicate address
                        // throws from Dictionary.Add.
                        string mail = GetMail(google);
                        if (!string.IsNullOrEmpty(mail))
                            tokensByMail.Add(mail, GetTokens(tokensXmlNode_Tokens, mail));
                    }
                }
            }
        }

        /// <summary>
        /// A 'once in a lifetime' token obtained from Google; gathered from authorization code.
        /// </summary>
        /// <remarks>
        /// The gathered(i.e. retrieved,filled-in) 'once in a lifetime' authorization code must be provided for at least one authentication.
        /// The gathered authorization code is consumed by the next request for tokens.
        /// </remarks>
        public string GatheredAuthorizationCode
        {
            get
            {
                return gatheredAuthorizationCode;
            }
            set
            {
                gatheredAuthorizationCode = value;
            }
        }

        /// <summary>
        /// Return the access token for the provided email address
        /// </summary>
        /// <param name="googleAccount">The email-address for which to return the access token.</param>
        /// <returns>The 'activated'(i.e. valid) access token or an exception carrying the URL along.</returns>
        public string GetAccessToken(string googleAccount)
        {
            // A stored entry is bypassed whenever a new authorization code has been gathered, so a
            // fresh code always wins over saved tokens for that account. With no entry and no
            // code, the caller gets the URL to obtain one instead of a token.
            if ((!tokensByMail.ContainsKey(googleAccount)) || (!string.IsNullOrEmpty(GatheredAuthorizationCode)))
            {
                if (string.IsNullOrEmpty(GatheredAuthorizationCode))
                    throw new AuthorizationCodeRequiredException(AuthCodeRequestUrl(googleAccount));

                try
                {
                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("https://accounts.google.com/o/oauth2/token");
                    request.Method = "POST";

                    byte[] data = null;
                    string ParamValues = "code=" + HttpUtility.UrlEncode(GatheredAuthorizationCode) + "&";
                    if (HttpContext.Current == null)
                    {
                        ParamValues += "client_id=" + HttpUtility.UrlEncode("YOUR_APP_CLIENT_ID") + "&";
                        ParamValues += "client_secret=" + HttpUtility.UrlEncode("YOUR_APP_CLIENT_SECRET") + "&";
                        ParamValues += "redirect_uri=" + HttpUtility.UrlEncode("http://localhost") + "&";
                    }
                    else
                    {
                        ParamValues += "client_id=" + HttpUtility.UrlEncode("YOUR_WEB_CLIENT_ID") + "&";
                        ParamValues += "client_secret=" + HttpUtility.UrlEncode("YOUR_WEB_CLIENT_SECRET") + "&";
                        ParamValues += "redirect_uri=" + HttpUtility.UrlEncode(RedirectUriWeb + "?code=" + googleAccount) + "&";
                    }
                    ParamValues += "grant_type=authorization_code";
                    // The code is cleared before the request is sent, so it is consumed even if
                    // the exchange below fails; a failed exchange then needs a new code rather
                    // than a retry with the same one.
                    GatheredAuthorizationCode = null;

                    data = new ASCIIEncoding().GetBytes(ParamValues);

                    request.ContentType = "application/x-www-form-urlencoded";
                    if (data != null)
                        request.ContentLength = (long)data.Length;
                    else
                        request.ContentLength = 0;

                    if (data != null)
                    {
                        Stream newStream = request.GetRequestStream();  // Send the data.   
                        newStream.Write(data, 0, data.Length);
                        newStream.Close();
                    }

                    // Any failure from here to the end of the block, including a missing
                    // "expires_in" or "refresh_token" field, is swallowed by the outer catch and
                    // the method returns null.
                    JObject par = JObject.Parse(new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()).ReadToEnd());
                    string access_token = (string)par["access_token"];
                    int expires_in = (int)par["expires_in"];
                    string refresh_token = (string)par["refresh_token"];

                    try
                    {
                        // The access token is sent here as id_token; if this lookup fails for any
                        // reason the catch below leaves googleAccount unchanged and the tokens are
                        // stored under the requested account.
                        request = (HttpWebRequest)HttpWebRequest.Create("https://oauth2.googleapis.com/tokeninfo?id_token=" + access_token);
                        request.Method = "GET";
                        request.ContentType = "application/x-www-form-urlencoded";
                        par = JObject.Parse(new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()).ReadToEnd());

                        // Verify no change regarding the user requesting tokens
                        string newUserName = (string)par["email"];
                        // The event carries the requested account first and the resolved one
                        // second; afterwards the tokens are stored under the resolved account, not
                        // the one the caller passed in.
                        if (newUserName != googleAccount)
                        {
                            if (UserMailChanged != null)
                                UserMailChanged.Invoke(this, new UserMailChangedEventArgs(googleAccount, newUserName));
                        }
                        // From here on googleAccount is the resolved address, so a caller asking
                        // again with its original address will find no entry and need a new code.
                        googleAccount = newUserName;
                    }
                    catch (Exception) { }

                    // Local time is used despite the name, and IsAccessTokenValid compares against
                    // local time as well, so both sides must stay on the same clock. For example,
                    // expires_in of 3600 gives an expiry one hour after now, stored as ticks.
                    System.DateTime _utcNow = System.DateTime.Now;
                    System.DateTime _expires_in = _utcNow.AddSeconds(expires_in);

                    // The XML node must exist before the setters run, because they only update an
                    // existing mail node and silently do nothing otherwise.
                    EnsureMailNode(tokensXmlNode_Tokens, googleAccount);
                    SetAccessToken(tokensXmlNode_Tokens, googleAccount, access_token, _expires_in.Ticks);
                    // The origin (App or Web) is recorded so a later refresh uses the same client
                    // credentials the refresh token was issued to.
                    SetRefreshToken(tokensXmlNode_Tokens, googleAccount, refresh_token, (HttpContext.Current == null) ? Tokens.ObtainedBy.App : Tokens.ObtainedBy.Web);

                    // Notify anyone being interested in the tokens settings change
                    if (TokenSettingsChanged != null)
                        TokenSettingsChanged.Invoke(this, new TokenSettingChangedEventArgs(this.TokenSettings));

                    // The dictionary is updated after the event fires, so handlers see the new XML
                    // but the in-memory entry still holds the old tokens.
                    Tokens tokens = new Tokens { AccessToken = access_token, AccessTokenExpiration = _expires_in, RefreshToken = refresh_token, RefreshTokenObtainedBy = (HttpContext.Current == null) ? Tokens.ObtainedBy.App : Tokens.ObtainedBy.Web };

                    // Store locally
                    if (!tokensByMail.ContainsKey(googleAccount))
                        tokensByMail.Add(googleAccount, tokens);
                    else
                        tokensByMail[googleAccount] = tokens;
                    // Return access token
                    return tokens.AccessToken;
                }
                catch (Exception)
                {
                    // Callers get null on any failure of the code exchange, unlike the refresh
                    // path, which throws AuthorizationCodeRequiredException.
                    return null;
                }
            }
            else
            {
                // If the access token has not expired locally, make a test to validate the access token
                if (tokensByMail[googleAccount].IsAccessTokenValid)
                {
                    try
                    {
                        // A token that has not expired by the clock is still checked against
                        // Google, since it may have been revoked early.
                        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("https://oauth2.googleapis.com/tokeninfo?access_token=" + tokensByMail[googleAccount].AccessToken);
                        request.Method = "GET";
                        request.ContentType = "application/x-www-form-urlencoded";
                        new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()).ReadToEnd();
                    }
                    catch (WebException we)
                    {
                        // Only an HTTP error response leads to a refresh; network errors without a
                        // response, and any other exception, fall through and return the cached
                        // token unchecked.
                        if (we.Response != null)
                        {
                            using (HttpWebResponse httpResponse = (HttpWebResponse)we.Response)
                            {
                                using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                                {
                                    string response = streamReader.ReadToEnd();
                                    Trace.WriteLine("Access token validation failed: " + response);
                                    return RefreshAccessToken(googleAccount);
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    // And it is - return it
                    return tokensByMail[googleAccount].AccessToken;
                }
                // Otherwise check if it has expired(based on time assumtions)
                else if (!tokensByMail[googleAccount].IsAccessTokenValid)
                {
                    // Get it using the refresh token
                    return RefreshAccessToken(googleAccount);
                }
            }
            // Reached only if neither branch returns, which the two complementary validity checks
            // above leave unlikely.
            return null;
        }

        /// <summary>
        /// Uses the stored refresh token to get a new access token for an account that must already
        /// be in the dictionary. Any failure, including a missing entry, is turned into
        /// AuthorizationCodeRequiredException so the caller is sent back to the authorization step.
        /// </summary>
        private string RefreshAccessToken(string googleAccount)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("https://accounts.google.com/o/oauth2/token");
                request.Method = "POST";

                byte[] data = null;
                string ParamValues = string.Empty;
                // The client credentials must match the client the refresh token was obtained
                // with; Google rejects a refresh token presented by a different client.
                if (tokensByMail[googleAccount].RefreshTokenObtainedBy == Tokens.ObtainedBy.App)
                {
                    ParamValues += "client_id=" + HttpUtility.UrlEncode("YOUR_APP_CLIENT_ID") + "&";
                    ParamValues += "client_secret=" + HttpUtility.UrlEncode("YOUR_APP_CLIENT_SECRET") + "&";
                }
                else if (tokensByMail[googleAccount].RefreshTokenObtainedBy == Tokens.ObtainedBy.Web)
                {
                    ParamValues += "client_id=" + HttpUtility.UrlEncode("YOUR_WEB_CLIENT_ID") + "&";
                    ParamValues += "client_secret=" + HttpUtility.UrlEncode("YOUR_WEB_CLIENT_SECRET") + "&";
                }
                ParamValues += "refresh_token=" + HttpUtility.UrlEncode(tokensByMail[googleAccount].RefreshToken) + "&";
                ParamValues += "grant_type=refresh_token";
                data = new ASCIIEncoding().GetBytes(ParamValues);

                request.ContentType = "application/x-www-form-urlencoded";
                if (data != null)
                    request.ContentLength = (long)data.Length;
                else
                    request.ContentLength = 0;

                if (data != null)
                {
                    Stream newStream = request.GetRequestStream();  // Send the data.   
                    newStream.Write(data, 0, data.Length);
                    newStream.Close();
                }

                JObject par = JObject.Parse(new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()).ReadToEnd());
                string access_token = (string)par["access_token"];
                // The refresh response is not read for a refresh token, so the stored refresh
                // token and its origin stay as they were.
                int expires_in = (int)par["expires_in"];

                System.DateTime _utcNow = System.DateTime.Now;
                System.DateTime _expires_in = _utcNow.AddSeconds(expires_in);

                EnsureMailNode(tokensXmlNode_Tokens, googleAccount);
                SetAccessToken(tokensXmlNode_Tokens, googleAccount, access_token, _expires_in.Ticks);

                // Notify anyone being interested in the tokens settings change
                if (TokenSettingsChanged != null)
                    TokenSettingsChanged.Invoke(this, new TokenSettingChangedEventArgs(this.TokenSettings));

                // As in the exchange path, the dictionary is updated only after
                // TokenSettingsChanged has been raised.
                tokensByMail[googleAccount].AccessToken = access_token;
                tokensByMail[googleAccount].AccessTokenExpiration = _expires_in;

                // Return access token
                return tokensByMail[googleAccount].AccessToken;
            }
            catch (Exception)
            {
                // Any failure is reported as a need for a new authorization code, including a
                // revoked refresh token or a network error.
                throw new AuthorizationCodeRequiredException(AuthCodeRequestUrl(googleAccount));
            }
        }

        /// <summary>
        /// An instance of this 'singleton' class
        /// </summary>
        public static TokenManager Instance
        {
            // Lazy creation without locking; concurrent first calls may each create an instance.
            get
            {
                // If the only instance doesn't already exist, then create it.
                if (instance == null)
                    instance = new TokenManager();

                // Return the only instance
                return instance;
            }
        }

        #region Token settings persisting
        /// <summary>
        /// Returns the tokensettings
        /// </summary>
        /// <returns>The parameters to be used for persisting a clone of this 'Manager'.</returns>
        public override string ToString()
        {
            // Null until the token settings are set or a token is first stored.
            if (tokensXmlData != null)
                return tokensXmlData.OuterXml;
            return null;
        }
        #endregion

        #region xml manipulations
        /// <summary>
        /// Initialise the token settings to complain with a blank instance.
        /// </summary>
        private void InitialiseTokensXmlData()
        {
            // Initialize instance
            if (tokensXmlData == null)
                tokensXmlData = new XmlDocument();
            // The Tokens element is created only once; later calls reuse it, so every helper can
            // call this freely.
            if (tokensXmlNode_Tokens == null)
            {
                // Create the top
                tokensXmlNode_Tokens = tokensXmlData.CreateElement(XmlNodeNames.Tokens);
                tokensXmlData.AppendChild(tokensXmlNode_Tokens);
            }
        }
        /// <summary>
        /// Ensure a specific email address section exists in data
        /// </summary>
        /// <param name="tokensXmlNode">The tokens parent node.</param>
        /// <param name="mail">The email address element to get or create.</param>
        private void EnsureMailNode(XmlNode tokensXmlNode, string mail)
        {
            InitialiseTokensXmlData();
            // Lookup is by the mail attribute; the final true argument is passed to XmlHelper as
            // given.
            XmlNode mailNode = ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNodeByAttribute(XmlNodeAttributeNames.mail, mail, tokensXmlNode.ChildNodes, true);
            // Create new element and set content
            if (mailNode == null)
            {
                mailNode = tokensXmlData.CreateElement(XmlNodeNames.mail);
                XmlAttribute attribMail = tokensXmlData.CreateAttribute(XmlNodeAttributeNames.mail);
                attribMail.Value = mail;
                mailNode.Attributes.Append(attribMail);
                tokensXmlNode.AppendChild(mailNode);
            }
        }
        /// <summary>
        /// Delete a specific email address section in data
        /// </summary>
        /// <param name="tokensXmlNode">The tokens parent node.</param>
        /// <param name="mail">The email address element to remove.</param>
        private void RemoveTokens(XmlNode tokensXmlNode, string mail)
        {
            InitialiseTokensXmlData();
            XmlNode mailNode = ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNodeByAttribute(XmlNodeAttributeNames.mail, mail, tokensXmlNode.ChildNodes, true);
            // Remove the element
            if (mailNode != null)
                tokensXmlNode.RemoveChild(mailNode);
        }
        /// <summary>
        /// Gets the email-address of the Google token
        /// </summary>
        /// <param name="xmlNode">The node holding the email-address.</param>
        /// <returns>The email-address or null.</returns>
        private string GetMail(XmlNode xmlNode)
        {
            if (xmlNode != null)
            {
                if (xmlNode.Attributes[XmlNodeAttributeNames.mail] != null)
                    return xmlNode.Attributes[XmlNodeAttributeNames.mail].Value;
            }
            return null;
        }

        /// <summary>
        /// Writes the access token and its expiry in ticks on the account's mail node, creating the
        /// attributes if needed. Does nothing if the mail node is absent.
        /// </summary>
        private void SetAccessToken(XmlNode tokensXmlNode, string mail, string accessToken, long accessTokenExpiration)
        {
            InitialiseTokensXmlData();
            XmlNode mailNode = ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNodeByAttribute(XmlNodeAttributeNames.mail, mail, tokensXmlNode.ChildNodes, true);
            if (mailNode != null)
            {
                if (mailNode.Attributes[XmlNodeAttributeNames.accessToken] == null)
                {
                    XmlAttribute attribAccessToken = tokensXmlData.CreateAttribute(XmlNodeAttributeNames.accessToken);
                    attribAccessToken.Value = accessToken;
                    mailNode.Attributes.Append(attribAccessToken);
                }
                else
                    mailNode.Attributes[XmlNodeAttributeNames.accessToken].Value = accessToken;

                if (mailNode.Attributes[XmlNodeAttributeNames.accessTokenExpiration] == null)
                {
                    XmlAttribute attribAccessTokenExpiration = tokensXmlData.CreateAttribute(XmlNodeAttributeNames.accessTokenExpiration);
                    attribAccessTokenExpiration.Value = accessTokenExpiration.ToString();
                    mailNode.Attributes.Append(attribAccessTokenExpiration);
                }
                else
                    mailNode.Attributes[XmlNodeAttributeNames.accessTokenExpiration].Value = accessTokenExpiration.ToString();
            }
        }
        /// <summary>
        /// Writes the refresh token and the origin as the enum's name, which GetTokens parses back
        /// with Enum.Parse, so the enum names must not be renamed.
        /// </summary>
        private void SetRefreshToken(XmlNode tokensXmlNode, string mail, string refreshToken, Tokens.ObtainedBy refreshTokenObtainedBy)
        {
            InitialiseTokensXmlData();
            XmlNode mailNode = ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNodeByAttribute(XmlNodeAttributeNames.mail, mail, tokensXmlNode.ChildNodes, true);
            if (mailNode != null)
            {
                if (mailNode.Attributes[XmlNodeAttributeNames.refreshToken] == null)
                {
                    XmlAttribute attribRefreshToken = tokensXmlData.CreateAttribute(XmlNodeAttributeNames.refreshToken);
                    attribRefreshToken.Value = refreshToken;
                    mailNode.Attributes.Append(attribRefreshToken);
                }
                else
                    mailNode.Attributes[XmlNodeAttributeNames.refreshToken].Value = refreshToken;

                if (mailNode.Attributes[XmlNodeAttributeNames.refreshTokenObtainedBy] == null)
                {
                    XmlAttribute attribRefreshTokenIsFromWeb = tokensXmlData.CreateAttribute(XmlNodeAttributeNames.refreshTokenObtainedBy);
                    attribRefreshTokenIsFromWeb.Value = refreshTokenObtainedBy.ToString();
                    mailNode.Attributes.Append(attribRefreshTokenIsFromWeb);
                }
                else
                    mailNode.Attributes[XmlNodeAttributeNames.refreshTokenObtainedBy].Value = refreshTokenObtainedBy.ToString();
            }
        }
        /// <summary>
        /// Rebuilds a Tokens object from the account's mail node, leaving absent attributes at
        /// their defaults. A missing expiry leaves DateTime.MinValue, which makes the access token
        /// count as expired. Returns null if there is no node.
        /// </summary>
        private Tokens GetTokens(XmlNode tokensXmlNode, string mail)
        {
            InitialiseTokensXmlData();
            XmlNode mailNode = ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNodeByAttribute(XmlNodeAttributeNames.mail, mail, tokensXmlNode.ChildNodes, true);
            if (mailNode != null)
            {
                Tokens tokens = new Tokens();
                if (mailNode.Attributes[XmlNodeAttributeNames.accessToken] != null)
                    tokens.AccessToken = mailNode.Attributes[XmlNodeAttributeNames.accessToken].Value;
                if (mailNode.Attributes[XmlNodeAttributeNames.accessTokenExpiration] != null)
                    tokens.AccessTokenExpiration = new System.DateTime(Convert.ToInt64(mailNode.Attributes[XmlNodeAttributeNames.accessTokenExpiration].Value));
                if (mailNode.Attributes[XmlNodeAttributeNames.refreshToken] != null)
                    tokens.RefreshToken = mailNode.Attributes[XmlNodeAttributeNames.refreshToken].Value;
                if (mailNode.Attributes[XmlNodeAttributeNames.refreshTokenObtainedBy] != null)
                    tokens.RefreshTokenObtainedBy = (Tokens.ObtainedBy)Enum.Parse(typeof(Tokens.ObtainedBy), mailNode.Attributes[XmlNodeAttributeNames.refreshTokenObtainedBy].Value);

                return tokens;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 'Transport' of a clone of this 'Manager'.
        /// </summary>
        /// <remarks>These parameters are accessable as xml for easy storing/persistence e.g. for the run-time environment and/or as disk-file objects.</remarks>
        private XmlDocument tokensXmlData;
        private XmlNode tokensXmlNode_Tokens;

        private string gatheredAuthorizationCode;

        /// <summary>
        /// The dictionary holding 'Manager' state/information.
        /// </summary>
        /// <remarks>This dictionary contains one or more google.account-Tokens(i.e. per account this software is to operate with)</remarks>
        private Dictionary<string, Tokens> tokensByMail;

        /// <summary>
        /// The tokenproperties from Google
        /// </summary>
        public class Tokens
        {
            private System.DateTime accessTokenExpiration;
            private string accessToken;
            private string refreshToken;

            private Tokens.ObtainedBy refreshTokenObtainedBy;

            public System.DateTime AccessTokenExpiration { get => accessTokenExpiration; set => accessTokenExpiration = value; }
            public string AccessToken { get => accessToken; set => accessToken = value; }
            public string RefreshToken { get => refreshToken; set => refreshToken = value; }
            public Tokens.ObtainedBy RefreshTokenObtainedBy { get => refreshTokenObtainedBy; set => refreshTokenObtainedBy = value; }

            /// <summary>
            /// Get wheter the access token is truly valid i.e. if based on timing assumptions and Date/Time then the access token has not expired.
            /// </summary>
            public bool IsAccessTokenValid
            {
                get
                {
                    // Local time, matching how the expiry is computed when tokens are obtained or
                    // refreshed.
                    System.DateTime _utcNow = System.DateTime.Now;
                    return _utcNow < AccessTokenExpiration;
                }
            }
            public enum ObtainedBy
            {
                /// <summary>
                /// Web is the first member and therefore the default, so a stored entry with no
                /// origin attribute is refreshed with the web client credentials.
                /// </summary>
                Web,
                App
            }
        }
    }
}
