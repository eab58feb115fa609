/*
 * Replaces a placeholder in a server string with localized text. Only the first '{' and the first
 * '}' are used. The text between them is split on '|': the first part is looked up as a
 * localization key, and a second part serves as a literal fallback.
 */
using UnityEngine;
using Fenlera;

public class ServerLabel {

	public static string GetProperString(string serverString) 
    {
        if(serverString.IsNullOrEmpty())
        {
            return string.Empty;
        }

        string start = "{";
        string end = "}";

        int firstPos = serverString.IndexOf(start);
        int lastPos = serverString.IndexOf(end);

        if (firstPos != -1 && lastPos != -1 && (lastPos > firstPos))
        {
            string insertContent = serverString.Substring(firstPos + 1, lastPos - firstPos - 1);
            string[] stringComponents = insertContent.Split("|"[0]);

            string replacer = string.Empty;

            // Example: "Get {bonus_key|Bonus}!" becomes the localized bonus_key text if that key
            // exists, and "Get Bonus!" otherwise. With no fallback and an unknown key, the
            // placeholder is removed.
            if ((stringComponents.Length > 0) && Syreza.MasterCommanderBase.Instance.Localization.ContainsKey(stringComponents[0]))
            {
                replacer = Syreza.MasterCommanderBase.Instance.Localization.GetString(stringComponents[0]);
            }
            else if (stringComponents.Length == 2)
            {
                replacer = stringComponents[1];
            }

            // Replace removes every occurrence of the same placeholder, not only the first.
            string fixedString = serverString.Replace(start + insertContent + end, replacer);
            return fixedString;
        }
        else 
        {
            return serverString;
        }
	}
}
