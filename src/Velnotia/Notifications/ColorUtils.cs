using UnityEngine;

namespace Velnotia.Notifications
{
	public class ColorUtils
	{
		/// <summary>
		/// num must be 0 to 15; any other value throws IndexOutOfRangeException.
		/// </summary>
		static string GetHex(int num)
		{
			string hex = "0123456789ABCDEF";
			
			return string.Empty + hex[num];
		}
		
		/// <summary>
		/// Returns six upper-case hex digits with no '#'. Channels are truncated, not rounded: 0.5
		/// gives 127.5, then 127, "7F". Channels outside 0..1 throw.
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
