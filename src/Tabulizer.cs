/*
 * Keeps a tab-separated record log in prefs. Start reloads the count and one PrefString per stored
 * record. AddRecord appends numbered lines, and Share joins them for HShare.ShareA. Start must run
 * first, because records stays null until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tabulizer : MonoBehaviour
{
	public static List<PrefString> records;
	public static PrefInt recordsCount;
	
	void Start()
	{
		records = new List<PrefString>();
		recordsCount = new PrefInt("recordsCount", Pref.MergeType.Greater, 0);
		for(int i = 0; i < recordsCount.content; i++)
		{
			records.Add(new PrefString("records_" + i, Pref.MergeType.Local, "empty"));
		}
	}

	/// <summary>
	/// With count 2, AddRecord(3, "x") stores "2\t3\tx\t\n" under records_2 and raises the count to
	/// 3.
	/// </summary>
	public static void AddRecord(params object[] list)
	{
		records.Add(new PrefString("records_" + recordsCount.content, Pref.MergeType.Local, "empty"));
		string aux = recordsCount.content + "\t";
		for(int i = 0; i < list.Length; i++)
		{
			aux += list[i].ToString() + "\t";
		}
		aux += "\n";
		records[recordsCount.content].SetValue(aux, false);
		recordsCount.Add(1);
	}

	public void Share()
	{
		string finalString = string.Empty;
		for(int i = 0; i < recordsCount.content; i++)
		{
			finalString += records[i].content;
		}
		HShare.ShareA(finalString);
	}
}
