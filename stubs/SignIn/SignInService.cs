// Stand-in for the sign-in service, which is not part of the game: any account signs in with the
// password it is given. The user ID is a stable number made from the account name, so the same
// account finds its saved data on the next run, and the token is the account's name, which the
// stand-in game server takes as the account (and as its address for the shares sent to it). Written for this project; compiled into the game.
namespace QuateVia.user
{
	public static class SignInService
	{
		/// <summary>
		/// Signs the account in and fills the user's ID, name, token and password.
		/// </summary>
		public static void SignIn(User user, string account, string password)
		{
			long id = 17;
			foreach (char c in account)
			{
				id = (id * 31 + c) % 2147483647;
			}
			user.UserID = id + 1;
			user.UserName = account;
			user.AuthToken = account;
			user.Password = password;
		}
	}
}
