/*
 * Both methods ignore their arguments, with GetValue returning null and SetValue returning false,
 * so Game.LoadUser reads only the save file.
 */
using UnityEngine;

public static class KeychainWrapper {
	public static string GetValue (string p_key) {
		return null;
	}
	
	public static bool SetValue (string p_value, string p_key) {
		return false;
	}
}
