/*
 * Holds the paging data of a listing: page size, total element count, total page count and the
 * current page number. Members missing from the JSON read as 0.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class Page
    {
        private int _size;
        private int _totalElements;
        private int _totalPages;
        private int _number;

        [DataMember(Name = "size")]
        public int Size { get => _size; set => _size = value; }
        [DataMember(Name = "totalElements")]
        public int TotalElements { get => _totalElements; set => _totalElements = value; }
        [DataMember(Name = "totalPages")]
        public int TotalPages { get => _totalPages; set => _totalPages = value; }
        [DataMember(Name = "number")]
        public int Number { get => _number; set => _number = value; }
    }
}
