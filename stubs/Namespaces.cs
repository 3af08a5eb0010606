// Stand-in for outside SDK namespaces that the game names only in `using` lines (App42 push and
// shop, ootii messages, the App42 multiplayer client); nothing in them is used.

namespace App42PushNotificationUnity { }
namespace App42.ShopAssist.Utils { }
namespace com.ootii.Messages { }
namespace com.shephertz.app42.gaming.multiplayer.client { }
namespace com.shephertz.app42.gaming.multiplayer.client.transformer { }
namespace com.shephertz.app42.gaming.multiplayer.client.listener { }
namespace com.shephertz.app42.gaming.multiplayer.client.events { }
namespace com.shephertz.app42.gaming.multiplayer.client.command { }
