/*
 * Builds a call tree of API usage. Track reads the current call stack, finds or creates one
 * APIMetricNode per frame beneath the static Root, and counts the call on the innermost node.
 * Nodes are found through a shared dictionary keyed by the joined signatures of every frame from
 * the outermost inward, so one method reached along different call paths gets separate nodes. A
 * tree can be saved as zipped XML and loaded back, and assigning a loaded tree to Root re-indexes
 * it so later tracking adds to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using ALVORIA.CrmDataProvider.Compression;

namespace ALVORIA.CrmDataProvider
{

    [DataContract]
    public class APIMetricNode
    {        
        string methodName = "";
        [DataMember(Order = 1)]
        public string MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }

        long apiCalls = 0;
        [DataMember(Order = 2)]
        public long ApiCalls
        {
            get { return apiCalls; }
            set { apiCalls = value; }
        }

        long _totalApiCalls = 0;
        [DataMember(Order = 3)]
        public long TotalApiCalls
        {
            // Recomputed on every read as this node's own count plus each child's total, so a node
            // with 2 calls whose children total 3 and 4 reports 9.
            get
            {
                long result = ApiCalls;
                foreach(APIMetricNode child in this.Children) 
                {
                    result += child.TotalApiCalls;
                }
                return result;
            }
            set { _totalApiCalls = value; }
        }

        DateTime timeStamp = DateTime.UtcNow;
        [DataMember(Order = 1)]
        public DateTime TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        /// <summary>
        /// Not a DataMember, so it is not serialized, and nodes read back by Load have a null
        /// Parent.
        /// </summary>
        APIMetricNode parent = null;
        public APIMetricNode Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        List<APIMetricNode> childNode = new List<APIMetricNode>();
        [DataMember(Order = 10)]
        public List<APIMetricNode> Children
        {
            get { return childNode; }
            set { childNode = value; }
        }

        static readonly System.Runtime.Serialization.DataContractSerializer _dcs = new System.Runtime.Serialization.DataContractSerializer(typeof(APIMetricNode));

        /// <summary>
        /// Writes this node and its subtree as one "metrics.xml" zip entry. With a file name the
        /// archive goes to disk and null is returned; otherwise the archive bytes are returned.
        /// </summary>
        public byte[] Save(string inFileName)
        {
            MemoryStream memoryToZip = null;
            using (MemoryStream memory = new MemoryStream())
            {
                _dcs.WriteObject(memory, this);
                // Rewinds the stream after writing so the zip step reads the XML from its start.
                if (memory.CanSeek)
                    memory.Seek(0, SeekOrigin.Begin);
                memoryToZip = ZipInMemory.Zip(memory, "metrics.xml", CompressionLevel.Optimal);
                if (!string.IsNullOrEmpty(inFileName))
                    System.IO.File.WriteAllBytes(inFileName, memoryToZip.ToArray());
                else
                    return memoryToZip.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Reads the whole file and deserializes only the first archive entry. An archive with no
        /// entries gives null.
        /// </summary>
        public static APIMetricNode Load(string inFileName)
        {
            Dictionary<string, byte[]> unZippedCollection = ZipInMemory.Unzip(new MemoryStream(System.IO.File.ReadAllBytes(inFileName)), null);
            if (unZippedCollection.Count > 0)
            {
                KeyValuePair<string, byte[]> pair = unZippedCollection.First();
                MemoryStream memory = new MemoryStream(pair.Value);
                if (memory.CanSeek)
                    memory.Seek(0, SeekOrigin.Begin);
                return _dcs.ReadObject(memory) as APIMetricNode;
            }
            return null;
        }
        
    }

    public class APIMetrics
    {
        static APIMetricNode root = new APIMetricNode {MethodName = "root"};
        static Dictionary<string, APIMetricNode> hashLookup = new Dictionary<string, APIMetricNode>();

        public static APIMetricNode Root
        {
            get { return APIMetrics.root; }
            set
            {
                APIMetrics.root = value;
                hashLookup.Clear();
                if (value != null)
                    IndexPaths(value, null);
            }
        }

        /// <summary>
        /// Keys are built exactly as Track builds them: the concatenated MethodNames from Root's
        /// children down, with Root's own name left out. When a key repeats, the first node found
        /// is kept.
        /// </summary>
        private static void IndexPaths(APIMetricNode node, string prefix)
        {
            foreach (APIMetricNode child in node.Children)
            {
                string key = prefix + child.MethodName;
                if (!hashLookup.ContainsKey(key))
                    hashLookup.Add(key, child);
                IndexPaths(child, key);
            }
        }

        public static void Track()
        {
            APIMetricNode node = null;
            string keyVal = null;
            APIMetricNode parentNode = Root;
            // Skipping two frames drops Track itself and its direct caller, so the deepest
            // recorded method is the caller's caller.
            var frames = new StackTrace(2).GetFrames();
            // The stack reverses the frame order, putting the outermost frame first so the tree
            // grows from the entry point down.
            Stack<string> metricReport = new Stack<string>();
            foreach (var frame in frames)
            {
                var methodDetail = frame.GetMethod();
                // Produces text such as "Run(System.String,System.Int32)". It has no declaring
                // type, so same-named methods with matching parameters in different classes share
                // a node.
                string frameLine = methodDetail.Name + "(" + string.Join(",", methodDetail.GetParameters()?.Select(o => string.Format("{0}", o.ParameterType.FullName))) + ")";
                metricReport.Push(frameLine);
            }

            foreach(string _node in metricReport)
            {                
                // The key grows with each level, e.g. "Main(System.String[])" and then
                // "Main(System.String[])Run()".
                keyVal += _node;
                node = null;
                if(!hashLookup.ContainsKey(keyVal))
                {
                    node = new APIMetricNode() { MethodName = _node };
                    hashLookup.Add(keyVal, node);
                    node.Parent = parentNode;
                    node.Parent.Children.Add(node);
                }
                else
                {
                    node = hashLookup[keyVal];
                }
                parentNode = node;
            }
            // Only the deepest node is counted; ancestors see the call through TotalApiCalls. The
            // shared dictionary and tree have no locking, and the dictionary is rebuilt from the
            // new tree when Root is replaced.
            parentNode.ApiCalls++;
        }
        
    }
}
