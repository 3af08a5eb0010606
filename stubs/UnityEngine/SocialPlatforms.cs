// Stand-in for the Unity engine API (only the members the game calls): the social platforms
// namespace, which the game names in a `using` line only.

namespace UnityEngine.SocialPlatforms { }
