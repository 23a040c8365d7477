namespace FT.TradingTypes
{
    public class User
    {
        public string UserUniqueId { get; set; }
        public UserInfo UserInfo { get; set; }
    }

    public class UserInfo
    {
        /// <summary>
        /// Connection string of the OF database, which holds the scrip prices.
        /// </summary>
        public string OFConString { get; set; }
        /// <summary>
        /// Connection string of the PMS database, which holds the portfolios.
        /// </summary>
        public string PMSConString { get; set; }
    }
}
