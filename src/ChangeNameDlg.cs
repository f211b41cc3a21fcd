/*
 * Submits the trimmed driver name, clears the field and hides the dialog; empty or whitespace-only
 * input is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChangeNameDlg : BasePopupUI
{
	public InputField inputTxt;

	public void commonClick(GameObject btn)
	{
		if (btn.name.Equals("Submit"))
		{
			string newName = inputTxt.text.Trim();
			if (string.IsNullOrEmpty(newName))
			{
				return;
			}
			XGlobal.submitDriverName(newName);

			inputTxt.text = string.Empty;
			hide();
		}
	}
}
