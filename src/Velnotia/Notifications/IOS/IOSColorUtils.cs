using UnityEngine;

namespace Velnotia.Notifications.IOS
{
	public class IOSColorUtils
	{
		/// <summary>
		/// Maps a single value from 0 to 15 to its hex character; anything else is out of range.
		/// </summary>
		static string GetHex(int num)
		{
			string hex = "0123456789ABCDEF";
			
			return string.Empty + hex[num];
		}
		
		/// <summary>
		/// Gives the same output as ColorUtils. Each channel's int is split into value/16 and
		/// value%16, so pure white gives "FFFFFF".
		/// </summary>
		public static string ToHtmlStringRGB(Color color)
		{
			// Converting to values between 0-255
			float r = color.r*255;
			float g = color.g*255;
			float b = color.b*255;
			
			//Divide by 16 => Store Floor => Get Hex
			string oneStringHex = GetHex((int)(Mathf.Floor(((int)(r))/16)));
			//modulas 16 => round off => Get Hex
			string twoStringHex = GetHex((int)(Mathf.Round(((int)(r))%16)));
			
			//Same procedure with Green
			string threeStringHex = GetHex((int)(Mathf.Floor(((int)(g))/16)));
			string fourStringHex = GetHex((int)(Mathf.Round(((int)(g))%16)));
			
			//Same procedure with Blue
			string fiveStringHex = GetHex((int)(Mathf.Floor(((int)(b))/16)));
			string sixStringHex = GetHex((int)(Mathf.Round(((int)(b))%16)));
			
			//When done, add the appendants
			string hexColor = oneStringHex+twoStringHex+threeStringHex+fourStringHex+fiveStringHex+sixStringHex;
			
			return hexColor;
		}
	}
}
