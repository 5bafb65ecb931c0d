/*
 * Declares HogeModel in namespace XXX, a BaseModel subclass adding no members.
 */
namespace XXX {
	public class HogeModel : BaseModel {
	}
}
