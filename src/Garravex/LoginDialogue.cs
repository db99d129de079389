/*
 * Holds the email and password fields of a login form. Reset blanks the inputs and the error text.
 * IsInputSane checks the email against a pattern and requires a password of at least six
 * characters; on the first failed check it writes a localized error and returns false.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Garravex
{
	public class LoginDialogue : MonoBehaviour
	{
		public InputField email;
		public InputField password;
		public InputField password2; // This option is only present during registration
		public Text errorMessage;
		public Text statusMessage;

		public UnityEvent OnBeginLogin;
		public UnityEvent OnFinishLogin;

		public CloudSave cloudSave;
		public DisablerHat disablerHat;
		public DisablerHat loginWithEmailDisablerHat;
		public GameObject disableButton;

		/// <summary>
		/// The local part is alphanumeric runs joined by single +, -, _ or . characters. The domain
		/// needs one or more labels each ending in a dot, then a final label of 2 to 17 letters or
		/// digits.
		/// </summary>
		private const string emailPattern = @"^([0-9a-zA-Z]([\+\-_\.][0-9a-zA-Z]+)*)+@(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]{2,17})$";


		// Called when the cloud save panel is disabled.
		public void Reset()
		{
			email.text = string.Empty;
			password.text = string.Empty;
			errorMessage.text = string.Empty;
			// Guarded because password2 can be left unassigned.
			if (password2 != null)
			{
				password2.text = string.Empty;
			}
		}

		public void Login()
		{
			
		}

		public void ResetPassword()
		{
			
		}

		public void Register()
		{
			
		}

		private bool IsInputSane()
		{
			if (!Regex.IsMatch(email.text, emailPattern))
			{
				errorMessage.text = LocalizationManager.instance.GetLocalizedValue("invalid_email");
				return false;
			}
			// Length counts characters, so a password of exactly six characters passes.
			if (password.text.Length < 6)
			{
				errorMessage.text = LocalizationManager.instance.GetLocalizedValue("password_too_short");
				return false;
			}
			return true;
		}
		
		private void OnLoginSuccess()
		{
			
		}
	}
}
