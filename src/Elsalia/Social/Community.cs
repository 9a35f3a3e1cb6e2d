/*
 * Keeps users keyed by name, ranks their named integer statistics, and saves or loads the whole
 * set as XML in the app's persistent data folder. Active is whichever Community was constructed
 * last. The getter makes one on first use, and XmlSerializer calls the constructor while loading,
 * which makes the loaded copy active. Write always saves Active.
 */
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elsalia.Social
{
	[XmlRoot("Community")]
	public class Community
	{
		static Community _active;
		public SerializableDictionary<string, User> users = new SerializableDictionary<string, User>();
		
		public static Community Active
		{
			get
			{
				if (_active == null)
				{
					_active = new Community();
				}
				return _active;
			}
		}
		
		private static string filePath
		{
			get
			{
				string appFolder = UnityEngine.Application.persistentDataPath;
				string path = appFolder + "/" + "Community" + ".xml";
				return path;
			}
		}

		/// <summary>
		/// Registering each new instance as active is what lets Load work without using the value
		/// Deserialize returns.
		/// </summary>
		public Community()
		{
			_active = this;
		}

		public List<User> GetAllUsers()
		{
			return users.Values.ToList<User>();
		}

		public User CreateUser(string inName)
		{
			User user = User.Create(inName);
			// Dictionary.Add throws on a name that is already present; CreateOrGetUser checks
			// first.
			users.Add(inName, user);
			return user;
		}

		/// <summary>
		/// Returns true only when a new user was made; in both cases user ends up holding the entry
		/// for inName.
		/// </summary>
		public bool CreateOrGetUser(string inName, ref User user)
		{
			if (!users.ContainsKey(inName))
			{
				
				user = CreateUser(inName);
				return true;
			}
			else
			{
				user = users[inName];
				return false;
			}
		}

		public void SetInt(User user, string statisticName, int value)
		{

			user.AddStatistic(statisticName, value);
		}

		public QueryResult[] GetMaximumStatisticInt(string statisticName, int countReturned)
		{
			var list = from user in this.users
						where user.Value.HasStatistic(statisticName)
						select user.Value;
			List<User> usersList = list.ToList();
			List<UserStatistic> statisticList = new List<UserStatistic>();
			foreach (User user in usersList)
			{
				statisticList.AddRange(user.GetStatistics(statisticName));
			}
			// Statistics from all users are ranked together, so one user may fill several places.
			// Example: values 7, 3, 9 with countReturned 2 give 9 then 7.
			statisticList = statisticList.OrderByDescending(us => us.statistic.intValue).ToList();
			QueryResult[] results = new QueryResult[UnityEngine.Mathf.Min(statisticList.Count, countReturned)];
			for (int i = 0; i < results.Length; i++)
			{
				results[i] = new QueryResult() { _user = statisticList[i].user, _statistic = statisticList[i].statistic };
			}
			return results;
		}

		public struct QueryResult
		{
			internal User _user;
			internal Statistic _statistic;

			public User user
			{
				get
				{
					return _user;
				}
			}

			internal Statistic statistic
			{
				get
				{
					return _statistic;
				}
			}
		}

		public static void Write()
		{
			try
			{
				XmlSerializer xmls = new XmlSerializer(typeof(Community));
				// FileMode.Create overwrites the previous save. A failure is reported as a lost save.
				using (FileStream fs = new FileStream(filePath, FileMode.Create))
				{
					xmls.Serialize(fs, Active);
				}
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogError("Community could not be saved: " + e.Message);
			}
		}

		public static void Load()
		{
			// With no file yet, the current Active is saved first so the open below finds a file.
			if (!File.Exists(filePath))
			{
				Write();
			}
			try
			{
				XmlSerializer xmls = new XmlSerializer(typeof(Community));
				using (FileStream fs = new FileStream(filePath, FileMode.Open))
				{
					xmls.Deserialize(fs);
				}
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogError("Community could not be loaded: " + e.Message);
			}
		}

		public void Reset()
		{
			users.Clear();
		}
	}
}
