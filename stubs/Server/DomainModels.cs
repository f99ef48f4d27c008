// Stands in for the game's servers: the domain models the client's web services call, answered from what they are sent and store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Server
{
	/// <summary>
	/// A refusal: answered as {"status":"error","message":...} with HTTP 200.
	/// </summary>
	public class Refusal : Exception
	{
		public Refusal(string message) : base(message) { }
	}

	/// <summary>
	/// The form fields of a call; a missing field reads as null.
	/// </summary>
	public class Form
	{
		private readonly Dictionary<string, string> fields;

		public Form(Dictionary<string, string> fields) { this.fields = fields; }

		public string this[string name]
		{
			get { string v; return fields.TryGetValue(name, out v) ? v : null; }
		}

		public IEnumerable<string> Names
		{
			get { return fields.Keys; }
		}

		public string Need(string name)
		{
			string v = this[name];
			if (string.IsNullOrEmpty(v)) throw new Refusal("Missing " + name);
			return v;
		}

		public long Long(string name, long otherwise = 0)
		{
			long v;
			return long.TryParse(this[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : otherwise;
		}

		public bool Flag(string name)
		{
			string v = this[name];
			return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The named fields that were sent, as a row.
		/// </summary>
		public Row Pick(params string[] names)
		{
			Row row = new Row();
			foreach (string n in names) if (this[n] != null) row[n] = this[n];
			return row;
		}
	}

	public class DomainModels
	{
		private readonly GameServer server;
		private readonly object sync = new object();
		private readonly Dictionary<string, Dictionary<string, Func<Form, object>>> models = new Dictionary<string, Dictionary<string, Func<Form, object>>>();
		private long revision;

		// SelbeTia users, shared by the users, auth, friend and mentorship models.
		private readonly Table users = new Table("selbetia_user_id", "selbetia_user_id", "facebook_user_id", "is_registered", "username_changed", "email_confirmation", "device_unique_id", "auto_generate_name", "username", "email", "status");
		private readonly Table friends = new Table("friendship_id", "userA_id", "userB_id", "status");
		private readonly Table mentorships = new Table("mentorship_id", "mentorship_id", "mentor_id", "mentee_id", "status");
		private readonly Table friendRequests = new Table("selbetia_notification_id", "selbetia_notification_id", "message_title", "message_content", "app");
		private readonly Table eventNotifications = new Table("selbetia_notification_id", "selbetia_notification_id", "message_title", "message_content", "app", "start_time", "end_time");
		private readonly Table announcements = new Table("announcement_id", "announcement_id", "app_id", "platform", "min_version", "title", "message", "has_close_button", "buttons");
		private readonly Table events = new Table("eid", "eid", "title", "content", "desc", "app", "platform", "eventInfo", "enable", "versionType", "versionInfo", "challengeFunction", "condition", "prize", "last_update");
		private readonly Table schedules = new Table("esid", "esid", "eventId", "startDate", "endDate", "enable", "periodType", "periodInfo", "resetType", "last_update");
		private readonly Table eventUsers = new Table("event_user_id", "eid", "deviceUniqueId", "platform", "userName", "userPic", "userData", "score", "rank");
		private readonly Table eventResets = new Table("reset_id", "eid", "last_update");
		private readonly Table progress = new Table("progress_id", "progress_id", "user_id", "app", "source_path", "source_size", "revision", "updated_at");
		private readonly Table logins = new Table("event_id", "event_id", "device_id", "event_time", "event_date", "parameter_value", "json_parameter");
		private readonly Table statistics = new Table("event_id", "event_id", "device_id", "event_time", "event_date", "parameter_value", "json_parameter");
		private readonly Table devices = new Table("device_id", "device_id", "app", "device_unique_id", "device_model", "operating_system", "version_name");
		private readonly Table sessions = new Table("session_id", "session_id", "app", "platform", "device_unique_id", "version_name");
		private readonly Table apps = new Table("app_id", "app_id", "state", "can_download", "app_name", "app_short_form", "priority", "ios_path", "android_path", "kindle_path", "last_update");
		private readonly Table quests = new Table("qid", "qid", "beta", "belongApp", "targetApp", "canDownload", "targetClientQuestId", "nextQuestId", "questSeq", "buttonJson", "openingSlideJson", "closingSlideJson", "greetingSlideJson", "farewellSlideJson", "rewardJson", "successReqJson", "triggerJson", "last_update");
		private readonly Table questStates = new Table("questStateId", "questStateId", "deviceId", "selbeTiaUserId", "initialQuestId", "state", "last_update");
		private readonly Table playerStates = new Table("psrId", "psrId", "deviceId", "selbeTiaUserId", "apps", "eventId", "event_value", "last_update");
		private readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
		private readonly Dictionary<string, Table> managerTables = new Dictionary<string, Table>();

		public DomainModels(GameServer server)
		{
			this.server = server;
			UpdateService();
			Users();
			Auth();
			Friends();
			Mentorship();
			Notifications();
			Announcements();
			Events();
			Rankings();
			Progress();
			DeviceLogin();
			Statistics();
			FileUploader();
			CrossPromo();
			LoadSeeds();
		}

		public static Row Success(object data)
		{
			return new Row { { "status", "success" }, { "message", "" }, { "data", data } };
		}

		public static Row Failure(string message)
		{
			return new Row { { "status", "error" }, { "message", message } };
		}

		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public static string Md5(byte[] bytes)
		{
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
			}
		}

		/// <summary>
		/// Answers one domain-model call; returns the HTTP status.
		/// </summary>
		public int Call(string model, string action, Dictionary<string, string> fields, out object answer)
		{
			Dictionary<string, Func<Form, object>> actions;
			Func<Form, object> handler;
			if (!models.TryGetValue(model, out actions))
			{
				if (!model.StartsWith("Mgr_"))
				{
					answer = Failure("No domain model " + model);
					return 404;
				}
				actions = null;
			}
			handler = null;
			if (actions != null && !actions.TryGetValue(action, out handler))
			{
				answer = Failure("No action " + action + " in " + model);
				return 404;
			}
			lock (sync)
			{
				try
				{
					answer = Success(handler != null ? handler(new Form(fields)) : Manager(model, action, new Form(fields)));
				}
				catch (Refusal r)
				{
					answer = Failure(r.Message);
				}
			}
			return 200;
		}

		private void Model(string name, Dictionary<string, Func<Form, object>> actions)
		{
			models[name] = actions;
		}

		private long NextRevision()
		{
			return ++revision;
		}

		private static string Today()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		private static string Time()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		private static long AsLong(object value)
		{
			long v;
			return long.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out v) ? v : 0;
		}

		private static double AsDouble(object value)
		{
			double v;
			return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		private static string Json(object value)
		{
			return JsonSerializer.Serialize(value);
		}

		// ---- bundle update service -------------------------------------------------------------

		private void UpdateService()
		{
			Func<string, Func<Form, object>> latestVersion = key => f =>
			{
				List<GameServer.Bundle> bundles = server.Bundles();
				string versionHash = Md5(Encoding.UTF8.GetBytes(string.Join(";", bundles.Select(b => b.FileName + ":" + b.Md5))));
				bool upToDate = f["version_hash"] == versionHash;
				return new Row
				{
					{ key, f[key] },
					{ "app_version", f["app_version"] },
					{ "platform", f["platform"] },
					{ "texture_quality", f["texture_quality"] },
					{ "image_quality", f["image_quality"] },
					{ "tag", f["tag"] },
					{ "version_hash", versionHash },
					{ "up_to_date", upToDate },
					// A quick check of an up-to-date client needs no list.
					{ "bundles", f.Flag("quick_check") && upToDate ? new List<Row>() : bundles.Select(b => new Row
						{
							{ "name", b.Name },
							{ "filename", b.FileName },
							{ "url", server.Url + "bundles/" + Uri.EscapeDataString(b.FileName) },
							{ "size", (long)b.Bytes.Length },
							{ "md5", b.Md5 },
							{ "initial", b.Initial },
							{ "priority", b.Priority },
						}).ToList() },
				};
			};
			Model("EvdaFen_WebService_BundleUpdateService", new Dictionary<string, Func<Form, object>> { { "actionLatestVersion", latestVersion("update_service_dm") } });
			Model("EvdaFen_WebService_BundleUpdateService3", new Dictionary<string, Func<Form, object>> { { "actionLatestVersion", latestVersion("app_code") } });
		}

		// ---- users and auth --------------------------------------------------------------------

		private static Row Public(Row user)
		{
			Row copy = new Row(user);
			copy.Remove("password");
			return copy;
		}

		private Row User(string id)
		{
			Row user = users.ById(id);
			if (user == null) throw new Refusal("No user " + id);
			return user;
		}

		private Row UserByInput(string input)
		{
			return users.First(u => Table.Same(u["username"], input) || Table.Same(u["email"], input));
		}

		private Row NewUser(string device, string username, string email)
		{
			if (username != null && users.First(u => Table.Same(u["username"], username)) != null) throw new Refusal("Username " + username + " is taken");
			if (email != null && users.First(u => Table.Same(u["email"], email)) != null) throw new Refusal("Email " + email + " is registered");
			return users.Insert(new Row
			{
				{ "facebook_user_id", null }, { "is_registered", 0 }, { "username_changed", 0 }, { "email_confirmation", 0 },
				{ "device_unique_id", device }, { "auto_generate_name", 0 }, { "username", username }, { "email", email }, { "status", "active" },
			});
		}

		private void Users()
		{
			string[] columns = { "user_id", "device_id", "username", "email", "facebook_user", "version_name" };
			Func<Row, Row> view = u => new Row
			{
				{ "user_id", u["selbetia_user_id"] }, { "device_id", u["device_unique_id"] }, { "username", u["username"] },
				{ "email", u["email"] }, { "facebook_user", u["facebook_user_id"] != null ? 1 : 0 }, { "version_name", u.ContainsKey("version_name") ? u["version_name"] : null },
			};
			Model("EvdaFen_SelbeTia_Users", new Dictionary<string, Func<Form, object>>
			{
				{ "findUsers", f => users.Matrix(users.Rows.Select(view), columns) },
				{ "actionFindUser", f =>
					{
						Row user = users.First(u => Table.Same(u["device_unique_id"], f.Need("device_id")));
						if (user == null) throw new Refusal("No user for device " + f["device_id"]);
						if (f["version_name"] != null) user["version_name"] = f["version_name"];
						return view(user);
					} },
				{ "actionAddUser", f =>
					{
						Row user = NewUser(f.Need("device_id"), f.Need("username"), string.IsNullOrEmpty(f["email"]) ? null : f["email"]);
						user["version_name"] = f["version_name"];
						if (f.Flag("is_facebook_user")) user["facebook_user_id"] = "";
						return view(user);
					} },
				{ "actionDeleteUser", f => new Row { { "deleted", users.Delete(u => Table.Same(u["username"], f.Need("username"))) } } },
			});
		}

		private void Auth()
		{
			Model("EvdaFen_SelbeTia_SelbeTiaAuth", new Dictionary<string, Func<Form, object>>
			{
				{ "findUser", f => users.Matrix(users.Where(u => Table.Same(u["selbetia_user_id"], f["user_id"]))) },
				{ "findUserByEmail", f => users.Matrix(users.Where(u => Table.Same(u["email"], f["email"]))) },
				{ "findUserByUserInput", f => users.Matrix(users.Where(u => Table.Same(u["username"], f["user_input"]) || Table.Same(u["email"], f["user_input"]))) },
				{ "findUserByFacebookId", f => users.Matrix(users.Where(u => Table.Same(u["facebook_user_id"], f["fb_id"]))) },
				{ "findAnonymous", f => users.Matrix(users.Where(u => Table.Same(u["device_unique_id"], f["device_unique_id"]) && Table.Same(u["is_registered"], 0))) },
				{ "actionLogin", f =>
					{
						Row user = users.First(u => Table.Same(u["email"], f.Need("email")));
						if (user == null || !Table.Same(user["password"], Md5(Encoding.UTF8.GetBytes(f.Need("password"))))) throw new Refusal("Wrong email or password");
						return Public(user);
					} },
				{ "actionLoginAnonymous", f =>
					{
						Row user = users.First(u => Table.Same(u["device_unique_id"], f.Need("device_unique_id")) && Table.Same(u["is_registered"], 0));
						if (user == null) throw new Refusal("No anonymous user for this device");
						return Public(user);
					} },
				{ "actionLoginByFacebook", f =>
					{
						Row user = users.First(u => Table.Same(u["facebook_user_id"], f.Need("facebook_id")));
						if (user == null) throw new Refusal("No user for this Facebook account");
						return Public(user);
					} },
				{ "actionRegisterUser", f =>
					{
						string email = f.Need("email");
						if (users.First(u => Table.Same(u["email"], email)) != null) throw new Refusal("Email " + email + " is registered");
						// An anonymous user of the device becomes the registered one.
						Row user = users.First(u => Table.Same(u["device_unique_id"], f["device_unique_id"]) && Table.Same(u["is_registered"], 0)) ?? NewUser(f["device_unique_id"], null, email);
						user["email"] = email;
						user["password"] = Md5(Encoding.UTF8.GetBytes(f.Need("password")));
						user["is_registered"] = 1;
						return Public(user);
					} },
				{ "actionRegisterAnonymous", f =>
					{
						Row user = users.First(u => Table.Same(u["device_unique_id"], f.Need("device_unique_id")) && Table.Same(u["is_registered"], 0));
						if (user == null)
						{
							user = NewUser(f["device_unique_id"], f["auto_gen_username"], null);
							user["auto_generate_name"] = 1;
						}
						return Public(user);
					} },
				{ "actionRegisterUserByFacebook", f =>
					{
						Row user = users.First(u => Table.Same(u["facebook_user_id"], f.Need("facebook_id")));
						if (user == null)
						{
							user = NewUser(f["device_unique_id"], f["facebook_name"], string.IsNullOrEmpty(f["facebook_email"]) ? null : f["facebook_email"]);
							user["facebook_user_id"] = f["facebook_id"];
							user["is_registered"] = 1;
						}
						return Public(user);
					} },
				{ "actionChangeUsername", f =>
					{
						Row user = User(f.Need("user_id"));
						string name = f.Need("username");
						if (users.First(u => u != user && Table.Same(u["username"], name)) != null) throw new Refusal("Username " + name + " is taken");
						user["username"] = name;
						user["username_changed"] = 1;
						user["auto_generate_name"] = 0;
						return Public(user);
					} },
				{ "actionUpdateUserInfo", f =>
					{
						Row user = User(f.Need("user_id"));
						foreach (KeyValuePair<string, object> p in f.Pick("gender", "nickname", "birthday", "career", "country_id")) user[p.Key] = p.Value;
						return Public(user);
					} },
				{ "actionConnectFacebook", f =>
					{
						Row user = User(f.Need("user_id"));
						Row other = users.First(u => u != user && Table.Same(u["facebook_user_id"], f.Need("facebook_id")));
						if (other != null) throw new Refusal("This Facebook account belongs to another user");
						user["facebook_user_id"] = f["facebook_id"];
						user["facebook_name"] = f["facebook_name"];
						return Public(user);
					} },
				{ "actionDeleteUser", f =>
					{
						string id = f.Need("user_id");
						friends.Delete(r => Table.Same(r["userA_id"], id) || Table.Same(r["userB_id"], id));
						return new Row { { "deleted", users.Delete(u => Table.Same(u["selbetia_user_id"], id)) } };
					} },
			});
		}

		// ---- friends, friend requests, mentorship ----------------------------------------------

		private Row Between(Table table, string a, string b, string aColumn, string bColumn)
		{
			return table.First(r => (Table.Same(r[aColumn], a) && Table.Same(r[bColumn], b)) || (Table.Same(r[aColumn], b) && Table.Same(r[bColumn], a)));
		}

		private Row Befriend(string a, string b, bool accepted)
		{
			if (Table.Same(a, b)) throw new Refusal("A user cannot befriend themselves");
			User(a);
			User(b);
			Row existing = Between(friends, a, b, "userA_id", "userB_id");
			if (existing != null)
			{
				// A request both ways, or an accepted one, makes friends.
				if (Table.Same(existing["status"], "accepted") || !accepted && Table.Same(existing["userA_id"], a)) throw new Refusal("Already " + existing["status"]);
				existing["status"] = "accepted";
				return existing;
			}
			return friends.Insert(new Row { { "userA_id", a }, { "userB_id", b }, { "status", accepted ? "accepted" : "pending" } });
		}

		private void Friends()
		{
			Func<string, string, Row> pending = (a, b) =>
			{
				Row r = Between(friends, a, b, "userA_id", "userB_id");
				if (r == null || !Table.Same(r["status"], "pending")) throw new Refusal("No friend request between " + a + " and " + b);
				return r;
			};
			Model("EvdaFen_SelbeTia_SelbeTiaFriendSystem", new Dictionary<string, Func<Form, object>>
			{
				{ "findGetFriendList", f =>
					{
						string me = f.Need("user_id");
						string[] columns = { "selbetia_user_id", "username", "email", "status" };
						List<Row> rows = new List<Row>();
						foreach (Row r in friends.Where(r => Table.Same(r["userA_id"], me) || Table.Same(r["userB_id"], me)))
						{
							bool asked = Table.Same(r["userA_id"], me);
							Row other = users.ById(Convert.ToString(asked ? r["userB_id"] : r["userA_id"], CultureInfo.InvariantCulture));
							if (other == null) continue;
							string status = Table.Same(r["status"], "accepted") ? "accepted" : asked ? "sent" : "received";
							rows.Add(new Row { { "selbetia_user_id", other["selbetia_user_id"] }, { "username", other["username"] }, { "email", other["email"] }, { "status", status } });
						}
						return users.Matrix(rows, columns);
					} },
				{ "actionAddFriend", f => Befriend(f.Need("userA_id"), f.Need("userB_id"), false) },
				{ "actionAcceptFriend", f => { Row r = pending(f.Need("userA_id"), f.Need("userB_id")); r["status"] = "accepted"; return r; } },
				{ "actionDeclineFriend", f => { Row r = pending(f.Need("userA_id"), f.Need("userB_id")); friends.Rows.Remove(r); return new Row { { "deleted", 1 } }; } },
				{ "actionAddFriendByFacebook", f =>
					{
						Row other = users.First(u => Table.Same(u["facebook_user_id"], f.Need("facebook_id")));
						if (other == null) throw new Refusal("No user for Facebook id " + f["facebook_id"]);
						return Befriend(f.Need("user_id"), Convert.ToString(other["selbetia_user_id"], CultureInfo.InvariantCulture), true);
					} },
				{ "actionRemoveFriend", f =>
					{
						Row r = Between(friends, f.Need("userA_id"), f.Need("userB_id"), "userA_id", "userB_id");
						if (r == null) throw new Refusal("Not friends");
						friends.Rows.Remove(r);
						return new Row { { "deleted", 1 } };
					} },
			});

			Model("EvdaFen_SelbeTia_SelbeTiaNotification_MakeFriendManager", new Dictionary<string, Func<Form, object>>
			{
				{ "findAll", f => friendRequests.Matrix(friendRequests.Where(r => Table.Same(r["request_to_id"], f["request_to_id"]))) },
				{ "actionAdd", f =>
					{
						Row from = User(f.Need("request_from_id"));
						Row to = User(f.Need("request_to_id"));
						return friendRequests.Insert(new Row
						{
							{ "request_to_id", to["selbetia_user_id"] }, { "request_from_id", from["selbetia_user_id"] },
							{ "message_title", "Friend request" }, { "message_content", from["username"] + " wants to be your friend." }, { "app", null },
						});
					} },
				{ "actionDelete", f => new Row { { "deleted", friendRequests.Delete(r => Table.Same(r["request_to_id"], f["request_to_id"]) && Table.Same(r["selbetia_notification_id"], f["selbetia_notification_id"])) } } },
				{ "actionConfirmFriendRequest", f =>
					{
						string from = f.Need("request_from_id"), to = f.Need("request_to_id");
						if (friendRequests.Delete(r => Table.Same(r["request_from_id"], from) && Table.Same(r["request_to_id"], to)) == 0) throw new Refusal("No friend request from " + from + " to " + to);
						return Befriend(from, to, true);
					} },
			});
		}

		private void Mentorship()
		{
			Func<string, string, Row> find = (a, b) =>
			{
				Row r = Between(mentorships, a, b, "mentor_id", "mentee_id");
				if (r == null) throw new Refusal("No mentorship between " + a + " and " + b);
				return r;
			};
			Func<string, string, bool, Row> add = (mentor, mentee, accepted) =>
			{
				if (Table.Same(mentor, mentee)) throw new Refusal("A user cannot mentor themselves");
				if (Between(mentorships, mentor, mentee, "mentor_id", "mentee_id") != null) throw new Refusal("Mentorship exists");
				return mentorships.Insert(new Row { { "mentor_id", User(mentor)["selbetia_user_id"] }, { "mentee_id", User(mentee)["selbetia_user_id"] }, { "status", accepted ? "accepted" : "pending" } });
			};
			Model("EvdaFen_SelbeTia_SelbeTiaMentorship", new Dictionary<string, Func<Form, object>>
			{
				{ "findGetFriendList", f => mentorships.Matrix(mentorships.Where(r => Table.Same(r["mentor_id"], f["user_id"]) || Table.Same(r["mentee_id"], f["user_id"]))) },
				{ "actionAddFriend", f =>
					{
						Row mentee = UserByInput(f.Need("user_input"));
						if (mentee == null) throw new Refusal("No user " + f["user_input"]);
						return add(f.Need("user_id"), Convert.ToString(mentee["selbetia_user_id"], CultureInfo.InvariantCulture), false);
					} },
				{ "actionAcceptFriend", f => { Row r = find(f.Need("userA_id"), f.Need("userB_id")); r["status"] = "accepted"; return r; } },
				{ "actionDeclineFriend", f =>
					{
						Row r = find(f.Need("userA_id"), f.Need("userB_id"));
						if (!Table.Same(r["status"], "pending")) throw new Refusal("Mentorship is not pending");
						mentorships.Rows.Remove(r);
						return new Row { { "deleted", 1 } };
					} },
				{ "actionAddFriendByFacebook", f =>
					{
						Row mentee = users.First(u => Table.Same(u["facebook_user_id"], f.Need("facebook_id")));
						if (mentee == null) throw new Refusal("No user for Facebook id " + f["facebook_id"]);
						return add(f.Need("user_id"), Convert.ToString(mentee["selbetia_user_id"], CultureInfo.InvariantCulture), true);
					} },
				{ "actionRemoveFriend", f => { mentorships.Rows.Remove(find(f.Need("userA_id"), f.Need("userB_id"))); return new Row { { "deleted", 1 } }; } },
			});
		}

		// ---- notifications and announcements ---------------------------------------------------

		private void Notifications()
		{
			Model("EvdaFen_SelbeTia_SelbeTiaNotification_EventUpdateNotificationManager", new Dictionary<string, Func<Form, object>>
			{
				{ "findEvents", f =>
					{
						string user = f["selbetia_user_id"], date = f["date"] ?? Time();
						return eventNotifications.Matrix(eventNotifications.Where(r =>
							(string.IsNullOrEmpty((string)r["selbetia_user_id"]) || Table.Same(r["selbetia_user_id"], user))
							&& string.CompareOrdinal((string)r["start_time"] ?? "", date) <= 0
							&& (string.IsNullOrEmpty((string)r["end_time"]) || string.CompareOrdinal(date, (string)r["end_time"]) <= 0)
							&& !((HashSet<string>)r["deleted_for"]).Contains(user ?? "")));
					} },
				{ "actionAdd", f =>
					{
						Row row = f.Pick("selbetia_user_id", "message_title", "app", "start_time", "end_time", "type");
						row["message_content"] = f["message_body"];
						foreach (string c in new[] { "selbetia_user_id", "start_time", "end_time" }) if (!row.ContainsKey(c)) row[c] = null;
						row["deleted_for"] = new HashSet<string>();
						Row added = eventNotifications.Insert(row);
						return eventNotifications.Matrix(new[] { added });
					} },
				{ "actionDeleteRecord", f =>
					{
						Row r = eventNotifications.ById(f.Need("selbetia_notification_id"));
						if (r == null) throw new Refusal("No notification " + f["selbetia_notification_id"]);
						((HashSet<string>)r["deleted_for"]).Add(f["selbetia_user_id"] ?? "");
						return new Row { { "deleted", 1 } };
					} },
			});
		}

		private void Announcements()
		{
			Model("EvdaFen_SelbeTia_AnnouncementSystem", new Dictionary<string, Func<Form, object>>
			{
				{ "actionGetAnnouncement", f =>
					{
						long after = f.Long("maxAnnouncementId");
						List<Row> list = announcements.Where(a => AsLong(a["announcement_id"]) > after
							&& (a["app_id"] == null || Table.Same(a["app_id"], f["appId"]))
							&& (a["platform"] == null || Table.Same(a["platform"], f["platform"]))
							&& CompareVersions(Convert.ToString(a["min_version"]), f["version"]) <= 0).ToList();
						return new Row
						{
							{ "announcements", list },
							{ "maxAnnouncementId", list.Count == 0 ? after : list.Max(a => AsLong(a["announcement_id"])) },
						};
					} },
			});
		}

		/// <summary>
		/// "1.10" is after "1.9"; an empty version comes first.
		/// </summary>
		private static int CompareVersions(string a, string b)
		{
			string[] x = (a ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries), y = (b ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
			{
				long p = i < x.Length ? AsLong(x[i]) : 0, q = i < y.Length ? AsLong(y[i]) : 0;
				if (p != q) return p.CompareTo(q);
			}
			return 0;
		}

		// ---- events and rankings ---------------------------------------------------------------

		private void Events()
		{
			string[] info = { "title", "content", "desc", "app", "platform", "eventInfo", "enable", "versionType", "versionInfo", "challengeFunction", "condition", "prize" };
			string[] schedule = { "startDate", "endDate", "enable", "periodType", "periodInfo", "resetType" };
			Model("EvdaFen_SelbeTia_EventScheduleSystem", new Dictionary<string, Func<Form, object>>
			{
				{ "actionGetEvent", f =>
					{
						long eventsAfter = f.Long("eventLastUpdate"), schedulesAfter = f.Long("eventScheduleLastUpdate");
						List<Row> appEvents = events.Where(e => Table.Same(e["app"], f["app"]) && (e["platform"] == null || Table.Same(e["platform"], f["platform"]))).ToList();
						List<Row> appSchedules = schedules.Where(s => appEvents.Any(e => Table.Same(e["eid"], s["eventId"]))).ToList();
						return new Row
						{
							{ "events", appEvents.Where(e => AsLong(e["last_update"]) > eventsAfter).ToList() },
							{ "schedules", appSchedules.Where(s => AsLong(s["last_update"]) > schedulesAfter).ToList() },
							{ "eventLastUpdate", appEvents.Select(e => AsLong(e["last_update"])).DefaultIfEmpty(eventsAfter).Max() },
							{ "eventScheduleLastUpdate", appSchedules.Select(s => AsLong(s["last_update"])).DefaultIfEmpty(schedulesAfter).Max() },
							{ "server_time", Now() },
						};
					} },
				{ "actionGetServerTime", f => new Row { { "server_time", Now() }, { "date", Time() } } },
				{ "actionGetAllEvent", f => events.Rows.ToList() },
				{ "actionGetEventByApp", f => events.Where(e => Table.Same(e["app"], f["app"])).ToList() },
				{ "actionAddEventInfo", f => { Row e = f.Pick(info); e["last_update"] = NextRevision(); return events.Insert(e); } },
				{ "actionUpdateEventInfo", f =>
					{
						Row e = events.ById(f.Need("eid"));
						if (e == null) throw new Refusal("No event " + f["eid"]);
						foreach (KeyValuePair<string, object> p in f.Pick(info)) e[p.Key] = p.Value;
						e["last_update"] = NextRevision();
						return e;
					} },
				{ "actionAddEventSchedule", f =>
					{
						if (events.ById(f.Need("eventId")) == null) throw new Refusal("No event " + f["eventId"]);
						Row s = f.Pick(schedule);
						s["eventId"] = f["eventId"];
						s["last_update"] = NextRevision();
						return schedules.Insert(s);
					} },
				{ "actionUpdateEventSchedule", f =>
					{
						Row s = schedules.ById(f.Need("esid"));
						if (s == null) throw new Refusal("No schedule " + f["esid"]);
						foreach (KeyValuePair<string, object> p in f.Pick(schedule)) s[p.Key] = p.Value;
						if (f["eid"] != null) s["eventId"] = f["eid"];
						s["last_update"] = NextRevision();
						return s;
					} },
			});
		}

		private List<Row> Ranked(string eid, string platform)
		{
			List<Row> ranked = eventUsers.Where(u => Table.Same(u["eid"], eid) && (platform == null || Table.Same(u["platform"], platform)))
				.OrderByDescending(u => AsDouble(u["score"])).ThenBy(u => AsLong(u["event_user_id"])).ToList();
			for (int i = 0; i < ranked.Count; i++) ranked[i]["rank"] = (long)(i + 1);
			return ranked;
		}

		private Row EventUser(Form f)
		{
			Row u = eventUsers.First(r => Table.Same(r["eid"], f.Need("eid")) && Table.Same(r["deviceUniqueId"], f.Need("deviceUniqueId")));
			if (u == null) throw new Refusal("Not registered for event " + f["eid"]);
			return u;
		}

		private void Rankings()
		{
			string[] profile = { "platform", "userName", "userPic", "userData" };
			Model("EvdaFen_SelbeTia_EventSystem", new Dictionary<string, Func<Form, object>>
			{
				{ "actionRegEventUser", f =>
					{
						Row u = eventUsers.First(r => Table.Same(r["eid"], f.Need("eid")) && Table.Same(r["deviceUniqueId"], f.Need("deviceUniqueId")));
						if (u == null) u = eventUsers.Insert(new Row { { "eid", f["eid"] }, { "deviceUniqueId", f["deviceUniqueId"] }, { "score", 0.0 } });
						foreach (KeyValuePair<string, object> p in f.Pick(profile)) u[p.Key] = p.Value;
						Ranked(f["eid"], null);
						return u;
					} },
				{ "actionUpdateEventUser", f => { Row u = EventUser(f); foreach (KeyValuePair<string, object> p in f.Pick(profile)) u[p.Key] = p.Value; return u; } },
				{ "actionGetTopUser", f => Ranked(f.Need("eid"), f["platform"]).Take((int)f.Long("topCount", 10)).ToList() },
				{ "actionCurrentFive", f =>
					{
						Row me = EventUser(f);
						List<Row> ranked = Ranked(f["eid"], f["platform"]);
						int at = ranked.IndexOf(me);
						int from = Math.Max(0, Math.Min(at - 2, ranked.Count - 5));
						return ranked.Skip(from).Take(5).ToList();
					} },
				{ "actionCheckRanking", f =>
					{
						Row me = EventUser(f);
						List<Row> ranked = Ranked(f["eid"], f["platform"]);
						return new Row { { "rank", me["rank"] }, { "score", me["score"] }, { "total", (long)ranked.Count } };
					} },
				{ "actionChallenge", f =>
					{
						Row me = EventUser(f);
						// The challenge data is a score, or a JSON object holding one.
						string data = f.Need("challengeData");
						double score = AsDouble(data);
						if (data.TrimStart().StartsWith("{"))
						{
							JsonElement e;
							score = JsonDocument.Parse(data).RootElement.TryGetProperty("score", out e) && e.ValueKind == JsonValueKind.Number ? e.GetDouble() : 0;
						}
						bool best = score > AsDouble(me["score"]);
						if (best) me["score"] = score;
						if (f["picData"] != null) me["pic"] = f["picData"];
						me["esid"] = f["esid"];
						Ranked(f["eid"], null);
						return new Row { { "score", me["score"] }, { "new_best", best }, { "rank", Ranked(f["eid"], f["platform"]).IndexOf(me) + 1L } };
					} },
				{ "actionUploadChallengePic", f => { Row me = EventUser(f); me["pic"] = f.Need("pic"); return new Row { { "size", (long)f["pic"].Length } }; } },
				{ "actionGetUserRankingRel", f =>
					{
						long after = f.Long("lastesUpdate");
						HashSet<string> appEvents = new HashSet<string>(events.Where(e => f["app"] == null || Table.Same(e["app"], f["app"])).Select(e => Convert.ToString(e["eid"], CultureInfo.InvariantCulture)));
						List<Row> mine = new List<Row>();
						foreach (Row u in eventUsers.Where(r => Table.Same(r["deviceUniqueId"], f["deviceUniqueId"]) && appEvents.Contains(Convert.ToString(r["eid"], CultureInfo.InvariantCulture))))
						{
							Ranked(Convert.ToString(u["eid"], CultureInfo.InvariantCulture), f["platform"]);
							mine.Add(new Row { { "eid", u["eid"] }, { "rank", u["rank"] }, { "score", u["score"] } });
						}
						List<Row> resets = eventResets.Where(r => AsLong(r["last_update"]) > after && appEvents.Contains(Convert.ToString(r["eid"], CultureInfo.InvariantCulture))
							&& !((HashSet<string>)r["finished_by"]).Contains(f["deviceUniqueId"] ?? "")).ToList();
						return new Row { { "rankings", mine }, { "resets", resets.Select(r => r["eid"]).ToList() }, { "lastesUpdate", Math.Max(after, revision) } };
					} },
				{ "actionFinishResetFromClient", f =>
					{
						int n = 0;
						foreach (Row r in eventResets.Where(r => Table.Same(r["eid"], f.Need("resetedEid")))) { ((HashSet<string>)r["finished_by"]).Add(f.Need("deviceUniqueId")); n++; }
						if (n == 0) throw new Refusal("Event " + f["resetedEid"] + " was not reset");
						return new Row { { "eid", f["resetedEid"] } };
					} },
				{ "actionResetEventData", f =>
					{
						int removed = eventUsers.Delete(u => Table.Same(u["eid"], f.Need("eid")));
						eventResets.Insert(new Row { { "eid", f["eid"] }, { "last_update", NextRevision() }, { "finished_by", new HashSet<string>() } });
						return new Row { { "eid", f["eid"] }, { "removed", (long)removed } };
					} },
			});
		}

		// ---- progress sync, device logins, statistics, uploads ----------------------------------

		private void Progress()
		{
			Model("EvdaFen_SelbeTia_SelbeTiaProgressSync", new Dictionary<string, Func<Form, object>>
			{
				{ "actionUpdateProgress", f =>
					{
						string user = f.Need("user_id"), app = f.Need("app");
						Row p = progress.First(r => Table.Same(r["user_id"], user) && Table.Same(r["app"], app))
							?? progress.Insert(new Row { { "user_id", user }, { "app", app }, { "revision", 0L } });
						p["source_path"] = f.Need("source_path");
						byte[] file = UploadedFile(Path.GetFileName(f["source_path"]));
						p["source_size"] = file == null ? -1L : (long)file.Length;
						p["revision"] = AsLong(p["revision"]) + 1;
						p["updated_at"] = Time();
						return p;
					} },
			});
		}

		private Table Log(Table table, string device, object value, Row parameters)
		{
			table.Insert(new Row
			{
				{ "device_id", device }, { "event_time", Time() }, { "event_date", Today() },
				{ "parameter_value", value }, { "json_parameter", Json(parameters) },
			});
			return table;
		}

		private static IEnumerable<Row> Filter(Table table, Form f)
		{
			Row given = f.Pick(table.Columns);
			return table.Where(r => given.All(g => Table.Same(r[g.Key], g.Value)));
		}

		private Dictionary<string, Func<Form, object>> Crud(Table table)
		{
			string[] columns = table.Columns.Where(c => c != table.IdColumn).ToArray();
			return new Dictionary<string, Func<Form, object>>
			{
				{ "findAll", f => table.Matrix(Filter(table, f)) },
				{ "actionAdd", f => table.Insert(f.Pick(columns)) },
				{ "actionUpdate", f =>
					{
						Row r = table.ById(f.Need(table.IdColumn));
						if (r == null) throw new Refusal("No row " + f[table.IdColumn]);
						foreach (KeyValuePair<string, object> p in f.Pick(columns)) r[p.Key] = p.Value;
						return r;
					} },
				{ "actionDelete", f => new Row { { "deleted", table.Delete(r => Table.Same(r[table.IdColumn], f.Need(table.IdColumn))) } } },
			};
		}

		private void DeviceLogin()
		{
			Dictionary<string, Func<Form, object>> actions = Crud(logins);
			Func<string, string, object> count = (device, category) =>
			{
				List<Row> mine = logins.Where(r => Table.Same(r["device_id"], device) && Table.Same(r["category"], category)).ToList();
				return new Row { { "count", (long)mine.Count }, { "days", (long)mine.Select(r => r["event_date"]).Distinct().Count() } };
			};
			actions["actionCountLogin"] = f =>
			{
				string device = f.Need("deviceId");
				Row parameters = f.Pick("platform", "selbetia_user_id");
				Log(logins, device, logins.Rows.Count(r => Table.Same(r["device_id"], device) && Table.Same(r["category"], "login")) + 1L, parameters).Rows.Last()["category"] = "login";
				return count(device, "login");
			};
			actions["actionCountAny"] = f =>
			{
				string device = f.Need("deviceId"), category = f.Need("category");
				Log(logins, device, f["parm"], f.Pick("platform", "app", "category", "selbetia_user_id", "parm")).Rows.Last()["category"] = category;
				return count(device, category);
			};
			Model("EvdaFen_SelbeTia_DeviceLoginStatistics", actions);
		}

		private void Statistics()
		{
			Dictionary<string, Func<Form, object>> actions = Crud(statistics);
			Func<string, Func<Form, object>> record = type => f =>
			{
				Row parameters = f.Pick("app", "platform", "session_id", "openudid", "level", "sku", "iapStatus", "receipt", "iapType", "parm_string", "version", "device_model", "operating_system");
				parameters["event_type"] = f["event_type"] ?? type;
				Log(statistics, f["device_unique_id"], f["level"] ?? f["iapStatus"], parameters);
				return new Row { { "event_id", statistics.Rows.Last()["event_id"] } };
			};
			actions["actionGetPlatform"] = f =>
			{
				string os = (f["operating_system"] ?? "").ToLowerInvariant(), model = (f["device_model"] ?? "").ToLowerInvariant();
				string platform = model.Contains("kindle") || model.Contains("amazon") ? "amz" : os.Contains("android") ? "ggl" : os.Contains("ios") || os.Contains("iphone") || model.Contains("ip") ? "ios" : "other";
				return new Row { { "platform", platform } };
			};
			actions["actionRegisterDevice"] = f =>
			{
				Row d = devices.First(r => Table.Same(r["device_unique_id"], f.Need("device_unique_id")))
					?? devices.Insert(new Row { { "device_unique_id", f["device_unique_id"] } });
				foreach (KeyValuePair<string, object> p in f.Pick("app", "device_model", "device_name", "operating_system", "version_name", "openudid", "macaddress", "screen_width", "screen_height")) d[p.Key] = p.Value;
				return new Row { { "device_id", d["device_id"] } };
			};
			actions["actionGetSession"] = f => new Row { { "session_id", sessions.Insert(new Row())["session_id"] } };
			actions["actionMakeSession"] = f => new Row { { "session_id", sessions.Insert(f.Pick("app", "platform", "device_unique_id", "openudid", "version_name", "version_numbers"))["session_id"] } };
			actions["actionAddEvent"] = record("event");
			actions["actionLogin"] = record("login");
			actions["actionLevelUp"] = record("level_up");
			actions["actionIAP"] = record("iap");
			actions["actionTesting"] = f =>
			{
				string date = f["date"] ?? Today();
				return new Row { { "count", (long)statistics.Rows.Count(r => Table.Same(r["event_date"], date) && ((string)r["json_parameter"]).Contains("\"event_type\":" + Json(f["category"] ?? ""))) } };
			};
			Model("EvdaFen_SelbeTia_SelbeTiaStatistics", actions);
		}

		public byte[] UploadedFile(string name)
		{
			lock (uploads)
			{
				byte[] bytes;
				if (name != null && uploads.TryGetValue(name, out bytes)) return bytes;
			}
			if (server.DataFolder != null && name != null)
			{
				string path = Path.Combine(server.DataFolder, "uploads", Path.GetFileName(name));
				if (File.Exists(path)) return File.ReadAllBytes(path);
			}
			return null;
		}

		private void FileUploader()
		{
			Model("EvdaFen_CustomerService_FileUploader", new Dictionary<string, Func<Form, object>>
			{
				{ "actionUploadFile", f =>
					{
						byte[] bytes;
						try { bytes = Convert.FromBase64String(f.Need("base64_data")); }
						catch (FormatException) { throw new Refusal("base64_data is not base64"); }
						string name = Path.GetFileName(f.Need("filename"));
						lock (uploads) uploads[name] = bytes;
						if (server.DataFolder != null)
						{
							Directory.CreateDirectory(Path.Combine(server.DataFolder, "uploads"));
							File.WriteAllBytes(Path.Combine(server.DataFolder, "uploads", name), bytes);
						}
						return new Row { { "filename", name }, { "size", (long)bytes.Length }, { "md5", Md5(bytes) }, { "url", server.Url + "uploads/" + Uri.EscapeDataString(name) } };
					} },
			});
		}

		// ---- cross-promotion quests ------------------------------------------------------------

		private void CrossPromo()
		{
			string[] questColumns = quests.Columns.Where(c => c != "qid" && c != "beta" && c != "last_update").ToArray();
			Func<Form, object> updated = f =>
			{
				long appsAfter = f.Long("appsLastUpdate"), questsAfter = f.Long("iqLastUpdate");
				bool beta = f.Flag("isBeta");
				// The app comes as its id or its short form; its quests are those it offers and those done in it.
				object app = apps.Where(a => Table.Same(a["app_short_form"], f["app"])).Select(a => a["app_id"]).FirstOrDefault() ?? f["app"];
				List<Row> appQuests = quests.Where(q => (bool)q["beta"] == beta && (f["app"] == null || Table.Same(q["belongApp"], app) || Table.Same(q["targetApp"], app))).ToList();
				return new Row
				{
					{ "apps", apps.Where(a => AsLong(a["last_update"]) > appsAfter).ToList() },
					{ "initial_quests", appQuests.Where(q => AsLong(q["last_update"]) > questsAfter).ToList() },
					{ "appsLastUpdate", apps.Rows.Select(a => AsLong(a["last_update"])).DefaultIfEmpty(appsAfter).Max() },
					{ "iqLastUpdate", appQuests.Select(q => AsLong(q["last_update"])).DefaultIfEmpty(questsAfter).Max() },
				};
			};
			Func<Form, object> firstTime = f =>
			{
				string device = f.Need("device_unique_id");
				Row d = devices.First(r => Table.Same(r["device_unique_id"], device)) ?? devices.Insert(new Row { { "device_unique_id", device } });
				foreach (KeyValuePair<string, object> p in f.Pick("device_model", "device_name", "operating_system", "version_name", "openudid", "app", "platform")) d[p.Key] = p.Value;
				Row answer = (Row)updated(f);
				answer["token"] = Md5(Encoding.UTF8.GetBytes("cross-promo:" + device));
				answer["device_id"] = d["device_id"];
				return answer;
			};
			Func<string, string, long, object> statesOf = (device, user, after) => questStates.Where(s =>
				(Table.Same(s["deviceId"], device) || user != null && Table.Same(s["selbeTiaUserId"], user)) && AsLong(s["last_update"]) > after).ToList();
			Func<Form, object> accept = f =>
			{
				Row quest = quests.ById(f.Need("initialQuestId"));
				if (quest == null) throw new Refusal("No quest " + f["initialQuestId"]);
				string device = f.Need("deviceId");
				if (questStates.First(s => Table.Same(s["deviceId"], device) && Table.Same(s["initialQuestId"], f["initialQuestId"])) != null) throw new Refusal("Quest already accepted");
				questStates.Insert(new Row { { "deviceId", device }, { "selbeTiaUserId", f["selbeTiaUserId"] }, { "initialQuestId", quest["qid"] }, { "state", "accepted" }, { "last_update", NextRevision() } });
				return new Row { { "quest_states", statesOf(device, f["selbeTiaUserId"], f.Long("qsLastUpdate")) }, { "qsLastUpdate", revision } };
			};
			Func<string, string, Func<Form, object>> advance = (from, to) => f =>
			{
				string device = f.Need("deviceId");
				Row s = questStates.First(r => Table.Same(r["questStateId"], f.Need("questStateId")) && Table.Same(r["deviceId"], device));
				if (s == null) throw new Refusal("No quest state " + f["questStateId"]);
				if (!Table.Same(s["state"], from)) throw new Refusal("Quest is " + s["state"] + ", not " + from);
				s["state"] = to;
				s["last_update"] = NextRevision();
				return new Row { { "quest_states", statesOf(device, f["selbeTiaUserId"], f.Long("qsLastUpdate")) }, { "qsLastUpdate", revision } };
			};
			Func<Form, object> reset = f =>
			{
				string device = f.Need("deviceId");
				int removed = questStates.Delete(s => Table.Same(s["deviceId"], device)) + playerStates.Delete(s => Table.Same(s["deviceId"], device));
				return new Row { { "removed", (long)removed } };
			};
			Func<bool, Func<Form, object>> add = beta => f =>
			{
				Row q = f.Pick(questColumns);
				q["beta"] = beta;
				q["last_update"] = NextRevision();
				return quests.Insert(q);
			};
			Model("EvdaFen_SelbeTia_CrossPromoQuestSystem", new Dictionary<string, Func<Form, object>>
			{
				{ "actionGetUpdateCrossPromoDataAtFirstTime", firstTime },
				{ "actionGetUpdateCrossPromoDataAtFirstTimeNew", firstTime },
				{ "actionGetUpdatedCrossPromoData", updated },
				{ "actionGetUpdatedCrossPromoDataNew", updated },
				{ "actionGetUpdatedQuestState", f =>
					{
						string device = f.Need("deviceId");
						long after = f.Long("psrLastUpdate");
						return new Row
						{
							{ "quest_states", statesOf(device, f["meScoialId"], f.Long("qStateLastUpdate")) },
							{ "player_state_records", playerStates.Where(p => Table.Same(p["deviceId"], device) && AsLong(p["last_update"]) > after).ToList() },
							{ "qsLastUpdate", revision }, { "psrLastUpdate", revision },
						};
					} },
				{ "actionAcceptQuest", accept },
				{ "actionAcceptQuestNew", accept },
				{ "actionCompleteQuest", advance("accepted", "completed") },
				{ "actionCompleteQuestNew", advance("accepted", "completed") },
				{ "actionRewardQuest", advance("completed", "rewarded") },
				{ "actionFinishEvent", f =>
					{
						string device = f.Need("deviceId");
						playerStates.Insert(new Row { { "deviceId", device }, { "selbeTiaUserId", f["selbeTiaUserId"] }, { "apps", f["apps"] }, { "eventId", f.Need("eventId") }, { "event_value", f["event_value"] }, { "last_update", NextRevision() } });
						long after = f.Long("psrLastUpdate");
						return new Row { { "player_state_records", playerStates.Where(p => Table.Same(p["deviceId"], device) && AsLong(p["last_update"]) > after).ToList() }, { "psrLastUpdate", revision } };
					} },
				{ "actionResetCrossPromoQuest", reset },
				{ "actionResetCrossPromoQuestForClient", reset },
				{ "actionGetAllCrossPromoQuestBeta", f => quests.Where(q => (bool)q["beta"]).ToList() },
				{ "actionGetAllCrossPromoQuest", f => quests.Where(q => !(bool)q["beta"]).ToList() },
				{ "actionAddCrossPromoQuest", add(true) },
				{ "actionUpdateCrossPromoQuest", f =>
					{
						Row q = quests.ById(f.Need("qid"));
						if (q == null) throw new Refusal("No quest " + f["qid"]);
						foreach (KeyValuePair<string, object> p in f.Pick(questColumns)) q[p.Key] = p.Value;
						q["last_update"] = NextRevision();
						return q;
					} },
				{ "actionMoveBetaQuestToReleaseQuest", f =>
					{
						quests.Delete(q => !(bool)q["beta"]);
						foreach (Row q in quests.Where(q => (bool)q["beta"]))
						{
							Row release = new Row(q);
							release["beta"] = false;
							release["last_update"] = NextRevision();
							quests.Insert(release);
						}
						return new Row { { "released", (long)quests.Rows.Count(q => !(bool)q["beta"]) } };
					} },
			});
		}

		// ---- the editor's manager models and the session protocol ------------------------------

		/// <summary>
		/// Manager models keep one table each: find* lists the rows matching the sent fields,
		/// actionAdd* adds one, actionUpdate changes the row of the sent *_id, actionDelete* removes it.
		/// </summary>
		private object Manager(string model, string action, Form f)
		{
			Table table;
			if (!managerTables.TryGetValue(model, out table)) managerTables[model] = table = new Table("id");
			Row sent = f.Pick(f.Names.ToArray());
			if (action.StartsWith("find"))
			{
				List<Row> rows = table.Where(r => sent.All(s => !r.ContainsKey(s.Key) || Table.Same(r[s.Key], s.Value))).ToList();
				string[] columns = rows.SelectMany(r => r.Keys).Distinct().ToArray();
				return table.Matrix(rows, columns);
			}
			if (action.StartsWith("actionAdd")) return table.Insert(sent);
			KeyValuePair<string, object> key = sent.FirstOrDefault(s => s.Key.EndsWith("_id"));
			Row row = key.Key == null ? null : table.First(r => r.ContainsKey(key.Key) && Table.Same(r[key.Key], key.Value) || Table.Same(r["id"], key.Value));
			if (row == null) throw new Refusal("No row for " + action);
			if (action.StartsWith("actionDelete")) { table.Rows.Remove(row); return new Row { { "deleted", 1 } }; }
			foreach (KeyValuePair<string, object> s in sent) row[s.Key] = s.Value;
			return row;
		}

		/// <summary>
		/// Answers a batch of protocol requests: {"status":"success","children":[{id,status,message,data}]}.
		/// The protocol_session module logs in (against the auth users), keeps alive and logs out.
		/// </summary>
		public object Protocol(string body, string session, out string setSession)
		{
			setSession = null;
			List<Row> children = new List<Row>();
			JsonElement root = JsonDocument.Parse(body).RootElement;
			lock (sync)
			{
				foreach (JsonElement request in root.GetProperty("requests").EnumerateArray())
				{
					Row child = new Row { { "id", request.GetProperty("id").GetInt32() } };
					JsonElement data = request.GetProperty("data");
					string module = data.TryGetProperty("module", out JsonElement m) ? m.GetString() : null;
					JsonElement p = data.TryGetProperty("params", out JsonElement pp) ? pp : default(JsonElement);
					Func<string, string> param = name => p.ValueKind == JsonValueKind.Object && p.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
					if (module != "protocol_session")
					{
						child["status"] = "error";
						child["message"] = "No module " + module;
					}
					else
					{
						string action = param("action");
						bool known = session != null && sessions.Rows.Any(s => Table.Same(s["php_session"], session));
						if (action == "login")
						{
							Row user = users.First(u => Table.Same(u["username"], param("username")) || Table.Same(u["email"], param("username")));
							if (user == null || !Table.Same(user["password"], Md5(Encoding.UTF8.GetBytes(param("password") ?? ""))))
							{
								child["status"] = "error";
								child["message"] = "Wrong username or password";
							}
							else
							{
								session = setSession = Md5(Encoding.UTF8.GetBytes("session:" + user["selbetia_user_id"] + ":" + NextRevision()));
								sessions.Insert(new Row { { "php_session", session }, { "user_id", user["selbetia_user_id"] } });
								child["status"] = "success";
								child["data"] = new Row { { "session_id", session }, { "user", Public(user) } };
							}
						}
						else if (action == "keepalive" || action == "logout")
						{
							child["status"] = known ? "success" : "error";
							child["message"] = known ? "" : "No session";
							if (known && action == "logout")
							{
								sessions.Delete(s => Table.Same(s["php_session"], session));
								setSession = "";
							}
						}
						else
						{
							child["status"] = "error";
							child["message"] = "No action " + action;
						}
					}
					children.Add(child);
				}
			}
			return new Row { { "status", "success" }, { "message", "" }, { "children", children } };
		}

		/// <summary>
		/// Announcements and cross-promotion apps have no action that adds them; they come from
		/// announcements.json and apps.json (arrays of objects) in the data folder when present.
		/// </summary>
		private void LoadSeeds()
		{
			if (server.DataFolder == null) return;
			foreach (KeyValuePair<string, Table> seed in new Dictionary<string, Table> { { "announcements.json", announcements }, { "apps.json", apps } })
			{
				string path = Path.Combine(server.DataFolder, seed.Key);
				if (!File.Exists(path)) continue;
				foreach (JsonElement e in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateArray())
				{
					Row row = new Row();
					foreach (JsonProperty prop in e.EnumerateObject())
						row[prop.Name] = prop.Value.ValueKind == JsonValueKind.Number ? (object)prop.Value.GetDouble() : prop.Value.ValueKind == JsonValueKind.String ? prop.Value.GetString() : prop.Value.ValueKind == JsonValueKind.Null ? null : prop.Value.GetRawText();
					row["last_update"] = NextRevision();
					seed.Value.Insert(row);
				}
			}
		}
	}
}
