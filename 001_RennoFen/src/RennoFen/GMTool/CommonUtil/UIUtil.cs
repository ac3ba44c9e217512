using System.Windows.Forms;
using System.Drawing;

using RennoFen.GMTool.BaseData;
using RennoFen.GMTool.TransferData;

namespace RennoFen.GMTool.CommonUtil
{
	/// <summary>
	/// Controls put this on so that setUI can re-apply their look.
	/// </summary>
	public interface IUControl
	{
		void setUI();
	}
	/// <summary>
	/// Progress and status reporting that the main window gives to its tabs.
	/// </summary>
	public interface IUMainForm
	{
		void StartProgressBar(int minimum, int Maximum);
		void StopProgressBar();
		void StartProgressBar(string processingString, string completeString);
		void SetMessage(string message);
		void SetMessage(string message, Color c);
		void performBar();
	}
}
