/*
 * Wraps the Java class Games$BaseGamesApiMethodImpl: one constructor adopts an existing native
 * object pointer, the other builds a new Java instance from a GoogleApiClient.
 */
namespace Com.Google.Android.Gms.Games
{
	public class Games_BaseGamesApiMethodImpl<R> : global::Google.Developers.JavaObjWrapper
		where R : Com.Google.Android.Gms.Common.Api.Result
	{
		private const string CLASS_NAME = "com/google/android/gms/games/Games$BaseGamesApiMethodImpl";

		public Games_BaseGamesApiMethodImpl(System.IntPtr ptr) : base(ptr)
		{
		}

		public Games_BaseGamesApiMethodImpl(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1) : base()
		{
			CreateInstance(CLASS_NAME, new object[]{arg_GoogleApiClient_1});
		}
	}
}
