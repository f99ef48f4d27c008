using System;
using UnityEngine;

namespace EvdaFen.CustomerService
{
	/// <summary>
	/// Player support: whether the player has ever paid, the help pages and the support mails,
	/// which open in the device's mail program.
	/// </summary>
	public class CustomerService
	{
		private const string HasUserPayKey = "CustomerService.HasUserPay";

		private static CustomerService instance;

		public static CustomerService Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new CustomerService();
				}
				return instance;
			}
		}

		/// <summary>
		/// Kept on this device once a purchase went through.
		/// </summary>
		public bool HasUserPay()
		{
			return PlayerPrefs.GetInt(HasUserPayKey, 0) == 1;
		}

		public void SetHasUserPay()
		{
			PlayerPrefs.SetInt(HasUserPayKey, 1);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// A support mail needs the support address of the application.
		/// </summary>
		public bool IsEmailAvailable()
		{
			var details = ApplicationDetails.CurrentDetails;
			return details != null && details.EmailInfo != null && !string.IsNullOrEmpty(details.EmailInfo.Address);
		}

		/// <summary>
		/// Opens the help page of the game, at the given section when there is one, on the
		/// application's server.
		/// </summary>
		public void ShowHelpWebPage(string game, string section = "")
		{
			var url = ApplicationDetails.CurrentDetails.ServerUrl + "/help/" + Uri.EscapeDataString(game);
			if (!string.IsNullOrEmpty(section))
			{
				url += "#" + Uri.EscapeDataString(section);
			}
			Application.OpenURL(url);
		}

		public void SendPurchaseIssueEmail(ApplicationDetails details, string deviceId, EmailInfo emailInfo, string[] attachmentPaths)
		{
			SendEmail(details, deviceId, emailInfo, "Purchase issue", attachmentPaths);
		}

		public void SendNetworkIssueEmail(ApplicationDetails details, string deviceId, EmailInfo emailInfo, string[] attachmentPaths)
		{
			SendEmail(details, deviceId, emailInfo, "Network issue", attachmentPaths);
		}

		public void SendOtherSuggestionsEmail(ApplicationDetails details, string deviceId, EmailInfo emailInfo, string[] attachmentPaths)
		{
			SendEmail(details, deviceId, emailInfo, "Other suggestions", attachmentPaths);
		}

		/// <summary>
		/// The mail goes to the given address, or else to the application's; its body names the
		/// version, the device and the files the player should attach.
		/// </summary>
		private void SendEmail(ApplicationDetails details, string deviceId, EmailInfo emailInfo, string topic, string[] attachmentPaths)
		{
			var info = emailInfo ?? details.EmailInfo;
			var subject = string.IsNullOrEmpty(info.Subject) ? topic : info.Subject + " - " + topic;
			var body = string.Format("Version: {0} ({1})\nDevice: {2}\nFiles: {3}\n\n", details.ApplicationVersion, details.BuildVersion, deviceId,
				attachmentPaths == null ? string.Empty : string.Join(", ", attachmentPaths));
			Application.OpenURL("mailto:" + info.Address + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
		}
	}
}
