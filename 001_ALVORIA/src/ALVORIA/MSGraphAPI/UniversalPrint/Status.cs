/*
 * Data contract for a print job's status as Graph reports it, with member names matching the JSON
 * keys. No field has an initializer, so any key missing from a response leaves its member null,
 * the two lists included. Callers reading processingStateReasons or details therefore need to
 * handle null as well as empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract]
    public class Status
    {
        private string _processingState;
        private string _state;
        private List<string> _processingStateReasons;
        private List<string> _details;
        private string _processingStateDescription;
        private string _description;

        [DataMember]
        public string processingState
        {
            get => _processingState;
            set => _processingState = value;
        }

        [DataMember]
        public string state
        {
            get => _state;
            set => _state = value;
        }

        [DataMember]
        public List<string> processingStateReasons
        {
            get => _processingStateReasons;
            set => _processingStateReasons = value;
        }

        [DataMember]
        public List<string> details
        {
            get => _details;
            set => _details = value;
        }

        [DataMember]
        public string processingStateDescription
        {
            get => _processingStateDescription;
            set => _processingStateDescription = value;
        }

        [DataMember]
        public string description
        {
            get => _description;
            set => _description = value;
        }
    }
}
