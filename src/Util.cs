using System.Collections.Generic;

/// <summary>
/// Reading Facebook's answers: an entry as a dictionary, and a picture's url (picture -> data -> url).
/// </summary>
public class Util {
	public static Dictionary<string, object> ToDict (object entry) {
		return (Dictionary<string, object>) entry;
	}

	public static string DeserializePictureURLObject (object picture) {
		Dictionary<string, object> data = ToDict(ToDict(picture)["data"]);
		return (string) data["url"];
	}
}
