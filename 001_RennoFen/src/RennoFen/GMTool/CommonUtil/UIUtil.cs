using System.IO;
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
	/// <summary>
	/// The program's shared UI helpers: the main window, colours, alerts and cash item icons.
	/// </summary>
	public class UIUtil
	{
		/// <summary>
		/// A cash item icon sheet holds U by V icons.
		/// </summary>
		private const int U = 7;
		private const int V = 7;

		private static UIUtil instance;
		public static UIUtil Instance
		{
			get
			{
				if (instance == null)
					instance = new UIUtil();
				return instance;
			}
		}

		public IUMainForm mainForm;

		/// <summary>
		/// A colour from its HTML form, such as "#F0F0F0" or "Gold".
		/// </summary>
		public Color GetColor(string color)
		{
			return ColorTranslator.FromHtml(color);
		}

		public void Alert(string message)
		{
			MessageBox.Show(message);
		}

		public void SetMessage(string message, Color c)
		{
			mainForm.SetMessage(message, c);
		}

		/// <summary>
		/// The icon at uvIndex (row by row) of the sheet that Util.CashItemImages holds under the icon's
		/// file name, scaled to width by height; null when there is no such sheet.
		/// </summary>
		public Image GetCashItemImage(short uvIndex, string iconPath, int width, int height)
		{
			Image sheet;
			if (!Util.Instance.CashItemImages.TryGetValue(Path.GetFileNameWithoutExtension(iconPath), out sheet))
				return null;
			int cellWidth = sheet.Width / U;
			int cellHeight = sheet.Height / V;
			Bitmap image = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(image))
			{
				g.DrawImage(sheet, new Rectangle(0, 0, width, height),
					new Rectangle(uvIndex % U * cellWidth, uvIndex / U * cellHeight, cellWidth, cellHeight), GraphicsUnit.Pixel);
			}
			return image;
		}
	}
}
