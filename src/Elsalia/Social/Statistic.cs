namespace Elsalia.Social
{
    /// <summary>
    /// One recorded value for a user, filed under its name. intValue2 is a second, optional value
    /// (the difficulty for scores); either is null when it was never set.
    /// </summary>
    public class Statistic
    {
        public string name { get; set; }
        public int? intValue { get; set; }
        public int? intValue2 { get; set; }
    }
}
