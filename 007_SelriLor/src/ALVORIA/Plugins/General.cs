/*
 * Helper functions for plugins. They write a debug text to a log entity in chunks, read a settings
 * record to decide whether logging is on, compress and decompress strings, escape text through a
 * replacement table, and search XML nodes. The functions do not call one another. The shared state
 * is the static replacement table and the static Debugger.DebuggingIsActive flag, which
 * ReadLogStatus turns off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

using ALVORIA.CrmDataProvider.PerfectCoding;

using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;


namespace ALVORIA.Plugins
{
	public static class General
	{


        //
        // Entities to replace
        //
        private static Dictionary<string, string> dicXmlEntities = new Dictionary<string, string>
        {
            {Languages.l.br(-843745029), Languages.l.br(-843745277)},
            {Languages.l.br(-843745257), Languages.l.br(-843745249)},
            {Languages.l.br(-843745248), Languages.l.br(-843745240)},
            {Languages.l.br(-843745219), Languages.l.br(-843745211)},
            {Languages.l.br(-843745208), Languages.l.br(-843745200)}
        };




		#region Write to Entity

		/// <summary>
		/// Creates one log row for each 100000-character slice of the message, then clears the
		/// caller's StringBuilder. An empty message creates no rows but is still cleared. If Create
		/// throws partway, the rows already saved stay and the builder is not cleared.
		/// </summary>
		public static void WriteLogtoEntity(/*All logs plugin*/IOrganizationService inservice, StringBuilder inDebugmessage, string inProductname, Guid inrequestID, string inticks, int inlogfilecounter, string inPluginName, bool inBusinessogicTriggered, string nameSuffix ="")
		{


            //Insert a row into the ALVORIA_log entity

            int chunkIndex = 0;
            // Example: a 250000-character message gives slices starting at 0, 100000 and 200000,
            // with lengths 100000, 100000 and 50000, and chunkIndex 0, 1 and 2.
            int chunkStart = 0;


            // The suffix is added once before the loop, so every chunk name carries it.
            inPluginName += nameSuffix;
            while (chunkStart < inDebugmessage.Length)
            {


                //
                // Create entity
                //
                Entity ALVORIA_log = new Entity(Languages.l.br(-843745177));


                //
                // Define name
                if (inlogfilecounter == 0)
                {
                    // With counter 0, the first chunk is named with the plugin name alone and
                    // later chunks add the counter and chunk index. With counter 3, chunk 0 gets
                    // the name plus "3", and chunk 1 gets the name plus "3" and "1".
                    if (chunkIndex == 0)
                        ALVORIA_log.Attributes.Add(Languages.l.br(-843744051), inPluginName);
                    else
                        ALVORIA_log.Attributes.Add(Languages.l.br(-843744051), inPluginName + Languages.l.br(-843744890) + inlogfilecounter.ToString() + Languages.l.br(-843744882) + chunkIndex.ToString());

                }
                else
                {
                    if (chunkIndex == 0)
                        ALVORIA_log.Attributes.Add(Languages.l.br(-843744051), inPluginName + Languages.l.br(-843744890) + inlogfilecounter.ToString());
                    else
                        ALVORIA_log.Attributes.Add(Languages.l.br(-843744051), inPluginName + Languages.l.br(-843744890) + inlogfilecounter.ToString() + Languages.l.br(-843744882) + chunkIndex.ToString());
                }
                //
                ALVORIA_log.Attributes.Add(Languages.l.br(-843744874), inticks);
                ALVORIA_log.Attributes.Add(Languages.l.br(-843744858), inBusinessogicTriggered);
                ALVORIA_log.Attributes.Add(Languages.l.br(-843744825), inProductname);
                ALVORIA_log.Attributes.Add(Languages.l.br(-843744811), inrequestID.ToString());




				//Split the message into peices if longer than 100 000 characters
				if (inDebugmessage.Length > chunkStart + 100000)
				{
				    // A full 100000-character slice is written while more text follows it.
				    ALVORIA_log.Attributes.Add(Languages.l.br(-843744799), inDebugmessage.ToString(chunkStart, 100000));
                }
				else
				{
				    // The last slice takes whatever is left, from 1 to 100000 characters.
				    ALVORIA_log.Attributes.Add(Languages.l.br(-843744799), inDebugmessage.ToString(chunkStart, inDebugmessage.Length - chunkStart));
                }



				//Save the row
				inservice.Create(ALVORIA_log);


				//Advance the counter for the attributename
				chunkStart = chunkStart + 100000;
				// chunkStart moves by a fixed 100000, so the loop ends once it passes Length.
				chunkIndex += 1;

			}

			//Clear the debugmessage
			inDebugmessage.Clear();



		}

		#endregion





		/// <summary>
		/// Check if logging is active
		/// </summary>
		public static bool ReadLogStatus(IOrganizationService service, IDebugger inIntermediateDebugger)
		{
			// Calls the full overload with a fixed product name and settings name.
			return ReadLogStatus(service, inIntermediateDebugger, Languages.l.br(-843744769), Languages.l.br(-843744071));

		}




		/// <summary>
		/// Check if logging is active
		/// </summary>
		public static bool ReadLogStatus(IOrganizationService service, IDebugger inIntermediateDebugger, string productName, string settingsName)
		{
			// Starts false, so any path that does not find the expected value reports logging as
			// off.
			bool ActiveLogging = false;     //Logging is not activated

			try
			{


				if (inIntermediateDebugger != null)
					inIntermediateDebugger.Information(Languages.l.br(-843745024));




				//
				// Create query
				//
				QueryExpression query_Product = new QueryExpression(Languages.l.br(-843744995));
				// Joins the linked entity and keeps only rows linked to the record whose name
				// equals productName.
				query_Product.AddLink(Languages.l.br(-843744973), Languages.l.br(-843744942), Languages.l.br(-843744942)).LinkCriteria.AddCondition(Languages.l.br(-843744051), ConditionOperator.Equal, productName);
				query_Product.Criteria.AddCondition(Languages.l.br(-843744051), ConditionOperator.Equal, settingsName);
				query_Product.ColumnSet = new ColumnSet(Languages.l.br(-843744909));




				if (inIntermediateDebugger != null)
					inIntermediateDebugger.Information(Languages.l.br(-843744626));




				//
				// Select entity collection
				//
				var collection_Group = service.RetrieveMultiple(query_Product);


				if (inIntermediateDebugger != null)
					inIntermediateDebugger.Information(Languages.l.br(-843744604));


				{


					if (inIntermediateDebugger != null)
						inIntermediateDebugger.Information(Languages.l.br(-843744573) + collection_Group.Entities.Count.ToString());
					// Exactly one matching row is needed. Zero rows or several rows leave logging
					// off.
					if (collection_Group.Entities.Count == 1)
					{

						try
						{
							// The value is lowercased and then compared. A missing attribute makes
							// the indexer throw KeyNotFoundException, which the catch turns into
							// false.
							if (collection_Group.Entities[0].Attributes[Languages.l.br(-843744909)].ToString().ToLower() == Languages.l.br(-843744539))
							{
								ActiveLogging = true;
							}
						}
						catch
						{
							if (inIntermediateDebugger != null)
								inIntermediateDebugger.Information(Languages.l.br(-843744536));
							ActiveLogging = false;
						}

					}


				}


				// Turning logging off sets the static DebuggingIsActive flag, which affects every
				// later user of Debugger in the process. This method never sets it back to true.
				if (ActiveLogging == false)
				{


					//
					// Never start debugging if it is not active				
					Debugger.DebuggingIsActive = false;
					// Only stops member debugging when a debugger is supplied.
					if (inIntermediateDebugger != null)
						inIntermediateDebugger.StopMemberDebugging(null);


				}
				else
				{

					//
					// Check if it is debug for ALVORIA
					if (productName == Languages.l.br(-843744737))
					{
						if (inIntermediateDebugger != null)
							inIntermediateDebugger.Information(Languages.l.br(-843744725));
					}
					else
					{
						if (inIntermediateDebugger != null)
							inIntermediateDebugger.Information(Languages.l.br(-843744653));
					}

				}


			}
			catch (Exception ex)
			{


				if (inIntermediateDebugger != null)
					inIntermediateDebugger.Information(Languages.l.br(-843744333) + ex.Message);
                // Any exception, for example from the query, returns true, which means logging is
                // on. This return skips the DebuggingIsActive reset and the final log line.
                return true;


            }


			if (inIntermediateDebugger != null)
				inIntermediateDebugger.Information(Languages.l.br(-843744276) + ActiveLogging.ToString());


			return ActiveLogging;

		}


        /// <summary>
        /// Compress a string
        /// </summary>
        /// <param name="text">String to compress</param>
        /// <returns>Compressed string</returns>
        public static string Compress(string text)
        {


            //
            // Transform string to bytes
            byte[] buffer = Encoding.UTF8.GetBytes(text);


            // leaveOpen true keeps ms usable after the GZipStream is disposed. Disposing the
            // GZipStream writes the rest of the compressed data, so ms is read only after the
            // using block ends.
            MemoryStream ms = new MemoryStream();
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }


            ms.Position = 0;
            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);


            // The result layout is four bytes holding the uncompressed byte count, in
            // BitConverter's machine byte order, followed by the gzip bytes. On a little-endian
            // machine, "abc" gives the prefix 03 00 00 00.
            byte[] gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            // Base64 turns the binary buffer into text that a string field can store.
            return Convert.ToBase64String(gzBuffer);


        }



        /// <summary>
        /// Decompress a string
        /// </summary>
        /// <param name="compressedText">Compressed string</param>
        /// <returns>Decompressed string</returns>
        public static string Decompress(string compressedText)
        {


            //
            // Transform into bytes
            byte[] gzBuffer = Convert.FromBase64String(compressedText);


            //
            // Decompress
            using (MemoryStream ms = new MemoryStream())
            {


                // Reads the byte count that Compress put in front, which sets the size of the
                // output buffer.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);


                //
                // Create byte buffer for message
                byte[] buffer = new byte[msgLength];
                // Rewinds to the start, because the Write above left the position at the end.
                ms.Position = 0;
                using (System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
                {
                    // Read repeatedly until the buffer is full or the stream ends.
                    int offset = 0;
                    int read;
                    // Read may return fewer bytes than asked for, so the loop repeats until the
                    // buffer is full or the stream ends. Any bytes not filled stay zero.
                    while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
                        offset += read;
                }


                //
                // Return string
                return Encoding.UTF8.GetString(buffer);


            }


        }





        /// <summary>
        /// Null, empty or whitespace-only input is returned unchanged. When doNotReplaceLineBreaks
        /// is true, the first marker text is swapped for a second one before the replacement table
        /// runs and swapped back afterwards, so the table leaves that text alone.
        /// </summary>
        public static string GetXmlEncodedString(string inValueStr, bool doNotReplaceLineBreaks = false)
		{


			// 
			// Check value
			//
			if (string.IsNullOrWhiteSpace(inValueStr))
				return inValueStr;




			//
			// Check Line feed option
			//
			if (doNotReplaceLineBreaks)
                inValueStr = inValueStr.Replace(Languages.l.br(-843744474), Languages.l.br(-843744467));
                




            //
            // Replace all entities
            //
            foreach (var chr in dicXmlEntities)
				inValueStr = inValueStr.Replace(chr.Key, chr.Value);




			//
			// Replace back to entity
			//
			if (doNotReplaceLineBreaks)
                inValueStr = inValueStr.Replace(Languages.l.br(-843744467), Languages.l.br(-843744474));
                




            //
            // Result
            //
            return inValueStr;


        }




        /// <summary>
        /// Searches level by level: every sibling is checked by exact, case-sensitive name before
        /// any child list is searched. Example: for nodes [A, B], where A has a child X and B is
        /// itself named X, the result is B. Returns null when nothing matches.
        /// </summary>
        public static XmlNode FindNode(string nodeName, XmlNodeList nodes)
        {
            XmlNode rootNode = null;
            foreach (XmlNode currNode in nodes)
            {
                if (currNode.Name == nodeName)
                {
                    return currNode;
                }
            }

            foreach (XmlNode currNode in nodes)
            {
                // Children are searched in document order, and the first subtree that gives a
                // match ends the loop.
                rootNode = FindNode(nodeName, currNode.ChildNodes);
                if (rootNode != null)
                    break;
            }

            return rootNode;

        }

    }


}
