/*
 * Keeps a named user's statistics keyed by name, with a list of entries per name, so repeated
 * additions under one name pile up instead of replacing each other. Lookups can return the first
 * entry, all entries paired with this user, or every entry flattened across names.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elsalia.Social
{
    public class User
    {
        public string name { get; set; }
        public SerializableDictionary<string, List<Statistic>> statistics = new SerializableDictionary<string, List<Statistic>>();

        internal static User Create(string inName)
        {
            return new User { name = inName };
        }

        public List<Statistic> GetAllStatistics ()
        {
            // Distinct drops repeats under Statistic's equality, such as one instance stored under
            // two names.
            return statistics.SelectMany(x => { return x.Value; }).Distinct().ToList();
        }
        public Statistic GetStatistic(string statisticName)
        {
            // AddStatistic appends, so this returns the earliest entry. An existing but empty list
            // yields null.
            if (statistics.ContainsKey(statisticName) && statistics[statisticName].Count > 0)
                return statistics[statisticName][0];
            else return null;
        }
        public bool HasStatistic (string statisticName)
        {
            // Unlike GetStatistic, a name whose list is empty still counts as present.
            if (statistics.ContainsKey(statisticName) && statistics[statisticName] != null)
                return true;
            else return false;
        }
        public List<UserStatistic> GetStatistics(string statisticName)
        {
            // An unknown name yields null rather than an empty list.
            if (statistics.ContainsKey(statisticName))
            {
                var list = new List<UserStatistic>();
                foreach (var stat in statistics[statisticName])
                    list.Add(new UserStatistic { statistic = stat, user = this });
                return list;
            }
            else 
                return null;
        }
        public Statistic AddStatistic(string statisticName, int value)
        {
            // The second value defaults to 0.
            return AddStatistic(statisticName, value, 0);
        }
        public Statistic AddStatistic(string statisticName, int value, int value2)
        {
            Statistic stat = null;

            List<Statistic> statList = null;
            if (statistics.ContainsKey(statisticName))
            {
                statistics.TryGetValue(statisticName, out statList);
                if (statList != null)
                {
                    stat = new Statistic { name = statisticName, intValue = value, intValue2 = value2 };
                    statList.Add(stat);
                    return stat;
                }
            }
            // Reached when the name is absent or its stored list is null. A new list holding just
            // this entry is then stored.
            statList = new List<Statistic>();
            stat = new Statistic { name = statisticName, intValue = value, intValue2 = value2 };
            statList.Add(stat);
            statistics.Add(statisticName, statList);

            return stat;
        }
    }
    /// <summary>
    /// Pairs one statistic with the user it belongs to, as built by GetStatistics.
    /// </summary>
    public class UserStatistic
    {
        public User user;
        public Statistic statistic;

    }
}
