// Stand-in for the App42 (ShepHertz) SDK's user types: only the members the game calls.
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp.user
{
	/// <summary>
	/// An account as the sign-in service hands it back.
	/// </summary>
	public class User
	{
		public string userName;
		public string email;
		public IList<string> roleList = new List<string>();
		private Profile profile = new Profile();

		public string GetUserName()
		{
			return userName;
		}

		public Profile GetProfile()
		{
			return profile;
		}

		/// <summary>
		/// The account's profile details.
		/// </summary>
		public class Profile
		{
			public string firstName;
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.userProfile
{
}
