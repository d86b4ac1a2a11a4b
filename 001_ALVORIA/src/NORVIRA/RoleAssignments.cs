
/*
 * Holds a single __deferred reference of type Deferred2 and nothing else.
 */
namespace NORVIRA
{
public class RoleAssignments 
{
	public Deferred2 __deferred { get; set; }

}
}
