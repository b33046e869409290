/*
 * Shows toasts through Acr.UserDialogs. ShortAlert and LongAlert show plain toasts. The coloured
 * alerts pass a style name to the private Toast, which maps the name to a background colour and a
 * 2-second duration.
 */
using Acr.UserDialogs;
using System;
using System.Drawing;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
	public class ToastMessage
	{
		const double LONG_DELAY = 3.5; // seconds
		const double SHORT_DELAY = 2.0; // seconds

		public static void ShortAlert(string message)
		{
			UserDialogs.Instance.Toast(message, TimeSpan.FromSeconds(SHORT_DELAY));
		}

		public static void LongAlert(string message, double delay = 0)
		{
			// A delay of 0, the default, means 3.5 seconds. Any other value, such as 5, is used as
			// given.
			UserDialogs.Instance.Toast(message, TimeSpan.FromSeconds(delay == 0 ? LONG_DELAY : delay));
		}


		private static void Toast(string message, string type)
		{
			var config = new ToastConfig(message);
			config.SetDuration(TimeSpan.FromSeconds(SHORT_DELAY));
			// A type name not listed here keeps the library's default background.
			switch (type)
			{
				case "Success":
					config.SetBackgroundColor(Color.FromArgb(21, 87, 36)); //#155724
					break;
				case "Primary":
					config.SetBackgroundColor(Color.FromArgb(0, 64, 133)); // #004085
					break;
				case "Info":
					config.SetBackgroundColor(Color.FromArgb(12, 84, 96)); // #0c5460
					break;
				case "Warning":
					config.SetBackgroundColor(Color.FromArgb(255, 193, 7)); // #ffc107
					break;
				case "Danger":
					config.SetBackgroundColor(Color.FromArgb(114, 28, 36)); // #721c24
					break;
				case "Dark":
					config.SetBackgroundColor(Color.FromArgb(27, 30, 33)); // #1b1e21
					break;
			}
			UserDialogs.Instance.Toast(config);
		}

		public static void SuccessAlert(string message)
		{
			Toast(message, "Success");
		}

		public static void PrimaryAlert(string message)
		{
			Toast(message, "Primary");
		}

		public static void InfoAlert(string message)
		{
			Toast(message, "Info");
		}

		public static void WarningAlert(string message)
		{
			Toast(message, "Warning");
		}

		public static void DangerAlert(string message)
		{
			Toast(message, "Danger");
		}

		public static void DarkAlert(string message)
		{
			Toast(message, "Dark");
		}
	}
}
