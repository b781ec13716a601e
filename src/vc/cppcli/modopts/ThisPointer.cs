/*
 * Declares an empty class with no members.
 */
namespace vc.cppcli.modopts {
	class ThisPointer {
	}
}
