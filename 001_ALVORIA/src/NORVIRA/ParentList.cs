/*
 * Holds one settable Deferred10 value, exposed as the __deferred property.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
namespace NORVIRA {
public class ParentList {
public Deferred10 __deferred { get; set; }
}
}
