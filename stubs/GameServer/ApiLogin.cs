// Stands in for the game server's sign-in and user paths: /oauth/*, /oauth2/*, /user, /user/guest, /user/register.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>Issues a temporary token bound to the caller's uid, for the Mobage SDK to authorize.</summary>
		[Api("/oauth/start_session")]
		JToken StartSession(Request r)
		{
			string token = State.NewToken();
			State.RequestTokens[token] = r.PlayerKey;
			return new JObject { ["temporary_oauth_token"] = token };
		}

		/// <summary>Succeeds when the token was issued to this uid and a verifier came with it; the token is used up.</summary>
		[Api("/oauth/request_credential")]
		JToken RequestCredential(Request r)
		{
			string token = r.Field("temporary_credential_token") ?? "", owner;
			bool ok = !string.IsNullOrEmpty(r.Field("oauth_verifier")) && State.RequestTokens.TryGetValue(token, out owner) && owner == r.PlayerKey;
			if (ok)
			{
				State.RequestTokens.Remove(token);
				r.Player.Data["credential_verified"] = true;
			}
			return new JObject { ["success"] = ok };
		}

		/// <summary>Issues an authorization code for client_id and the caller.</summary>
		[Api("/oauth2/auth")]
		JToken Oauth2Auth(Request r)
		{
			string client = r.Field("client_id");
			if (string.IsNullOrEmpty(client)) throw new ApiException(400, "client_id is required");
			string code = State.NewToken();
			State.AuthCodes[code] = client + "\n" + r.PlayerKey;
			return new JObject { ["code"] = code };
		}

		/// <summary>Trades a code issued to the same client_id for an access token (used up); the token then identifies its player.</summary>
		[Api("/oauth2/token")]
		JToken Oauth2Token(Request r)
		{
			string code = r.Field("code") ?? "", grant;
			if (!State.AuthCodes.TryGetValue(code, out grant) || !grant.StartsWith(r.Field("client_id") + "\n"))
				throw new ApiException(400, "invalid_grant");
			State.AuthCodes.Remove(code);
			string token = State.NewToken();
			State.AccessTokens[token] = grant.Substring(grant.IndexOf('\n') + 1);
			return new JObject { ["access_token"] = token, ["token_type"] = "Bearer" };
		}

		/// <summary>Creates the caller's account (starting monsters, decks, seeds, crystals) when new, and answers it.</summary>
		[Api("/user/guest")]
		JToken UserGuest(Request r)
		{
			return r.Player.ToUserModel();
		}

		/// <summary>Marks the caller's account registered.</summary>
		[Api("/user/register")]
		JToken UserRegister(Request r)
		{
			r.Player.Data["registered"] = true;
			return r.Player.ToUserModel();
		}

		[Api("/user")]
		JToken User(Request r)
		{
			GrantLoginBonus(r.Player);
			return r.Player.ToUserModel();
		}
	}
}
