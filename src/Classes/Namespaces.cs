// Namespaces that the pages import and that hold nothing yet.
namespace common { }
namespace FT.TradingBL { }
namespace FT.ClientManagement { }
namespace FT.OrderManagement { }
