/*
 * Work states Ready to End, numbered 0 to 4, internal to the assembly.
 */
namespace RennoFen.GMTool.CommonUtil {
	enum WorkStatus:int{
		 Ready =0,
		 Process= 1,
		 Cancel = 2,
		 Error = 3,
		 End = 4
	}
}
