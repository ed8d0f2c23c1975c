// Stand-in for the Facebook SDK (Facebook, Facebook.Unity): a plain stand-in of the sign-in service, not
// the SDK's code. Log in always succeeds with the permissions asked; FB.API answers from an in-memory store
// of users and scores that the host fills (AddUser). Answers come on the next frame. Facebook.MiniJSON
// hands on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static string Serialize(object value) { return JsonSerializer.Serialize(value); }

		/// <summary>Objects come back as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole numbers as long.</summary>
		public static object Deserialize(string json)
		{
			// A null string throws here, whereas MiniJSON's Deserialize returns null for null
			// input.
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Read(doc.RootElement);
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult { }

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public override string ToString() { return Error ?? MiniJSON.Json.Serialize(ResultDictionary); }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken;
		public string UserId;
		public List<string> Permissions = new List<string>();
		public override string ToString() { return "user " + UserId + ": " + string.Join(",", Permissions); }
	}

	public static class FB
	{
		/// <summary>The player's own user in the store.</summary>
		public const string MyId = "1";
		static readonly Dictionary<string, (string name, int? score)> users = new Dictionary<string, (string, int?)>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>The host's part: another user, with the score it has posted.</summary>
		public static void AddUser(string id, string name, int score) { users[id] = (name, score); }

		/// <summary>Forgets the session and every user, as a fresh install.</summary>
		public static void Reset()
		{
			users.Clear();
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Engine.Later(() => { IsInitialized = true; onInitComplete(); });
		}

		public static void ActivateApp() { Debug.Log("(facebook) app activated"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { LogIn(permissions, callback); }

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { LogIn(permissions, callback); }

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken token = AccessToken.CurrentAccessToken ?? new AccessToken { UserId = MyId };
			token.Permissions.AddRange(permissions.Except(token.Permissions));
			if (!users.ContainsKey(MyId)) users[MyId] = ("Me", null);
			Debug.Log("(facebook) logged in with " + string.Join(",", permissions));
			// This login result carries neither an error nor a ResultDictionary, whereas a
			// successful login in the SDK fills ResultDictionary with the session's token details.
			Engine.Later(() => { AccessToken.CurrentAccessToken = token; callback(new Result()); });
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			Debug.Log("(facebook) logged out");
		}

		/// <summary>POST me/scores keeps the player's score; GET app/scores and me/taggable_friends read the store.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			string path = query.TrimStart('/').Split('?')[0];
			var result = new Result();
			if (!IsLoggedIn)
				result.Error = "not logged in";
			else if (method == HttpMethod.POST && path == "me/scores")
				users[MyId] = (users[MyId].name, int.Parse(formData["score"]));
			else if (path == "app/scores")
				result.ResultDictionary = Data(users.Where(u => u.Value.score != null).OrderByDescending(u => u.Value.score)
					.Select(u => new Dictionary<string, object> { { "user", new Dictionary<string, object> { { "id", u.Key }, { "name", u.Value.name } } }, { "score", u.Value.score.Value } }));
			else if (path == "me/taggable_friends")
				result.ResultDictionary = Data(users.Where(u => u.Key != MyId).Select(u => new Dictionary<string, object> { { "id", u.Key }, { "name", u.Value.name },
					{ "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "picture/" + u.Key } } } } } }));
			else
				result.Error = "unknown request: " + query;
			Debug.Log("(facebook) " + method + " " + path + (result.Error == null ? "" : ": " + result.Error));
			Engine.Later(() => callback?.Invoke(result));
		}

		static Dictionary<string, object> Data(IEnumerable<Dictionary<string, object>> entries)
		{
			return new Dictionary<string, object> { { "data", entries.Cast<object>().ToList() } };
		}
	}
}
