/*
 * Loads a comma-separated text resource into a static map of weapon records keyed by id. Each Load
 * call rebuilds both static collections: the third line supplies the column names, and each later
 * row is mapped field by field onto a Data by those names.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WeaponTable {

	public static Dictionary<int, Data> Datas = new Dictionary<int, Data> ();
	static private List<string> keys = new List<string>();

	public static void Load( string path )
	{
		Datas.Clear();
		keys.Clear();
		TextAsset textTable = Resources.Load(path) as TextAsset;
		if (textTable == null) {
			return;
		}
		using ( var tr = new System.IO.StringReader(textTable.text) )
		{
			string line = tr.ReadLine();
			// The first two lines are discarded; the third is the header.
			line = tr.ReadLine();
			line = tr.ReadLine();
			var str = line.Split(',');
			for (int i=0; i<str.Length; i++)
				keys.Add(str [i]);
			while ((line = tr.ReadLine()) != null)
			{
				// Spaces are removed from the whole row, including inside names, and a '#' in the
				// first field skips the row.
				line = line.Replace(" ",string.Empty);
				string[] words = line.Split(',');
				var data = new Data();
				if (words[0].Contains("#"))
				    continue;
	            for (int i=0; i<words.Length; i++)
	            {
					// Unknown column names are ignored. int.Parse throws on a non-numeric value,
					// which ends the load with the earlier rows kept.
					switch(keys[i]){
	            	case "id":
	            		data.weaponId = int.Parse (words[i]);
	            		break;
					case "name":
						data.weaponName = words[i];
						break;
					case "rarity":
						data.rarity = int.Parse(words[i]);
						break;
	            	case "atk":
	            		data.attack = int.Parse (words[i]);
	            		break;
					case "def":
						data.defense = int.Parse (words[i]);
						break;
					case "hit":
						data.hit = int.Parse (words[i]);
						break;
					case "agi":
						data.agi = int.Parse (words[i]);
						break;
	            	case "ability":
	            		data.ability = int.Parse (words[i]);
	            		break;
					case "rank":
						data.rank = int.Parse (words[i]);
						break;
					case "prevId":
						data.prevId = int.Parse(words[i]);
						break;
	            	}
	            }
				try{
					// A repeated id throws on Add and is swallowed, so the first row with that id
					// is kept.
					Datas.Add (data.weaponId, data);
				} catch(ArgumentException){

				}
	            
	        }
	    }
	}


	public class Data {

		public int weaponId;
		public string weaponName;
		public int rarity;
		public int ability;
		public int attack;
		public int defense;
		public int hit;
		public int agi;
		public int rank;
		public int  prevId;

		// 武器タイプを返す
		public Refer.WeaponType WeaponType {
			get {
				// Integer division, so id 20105 gives 2.
				return (Refer.WeaponType)(weaponId/10000);
				
			}
		}
		
	}

}
