/// <summary>
/// The login reply that GetNewToken reads: a token and its expiry.
/// </summary>
public class LoginResult
{
    public string Token { get; set; }
    public DateTime Expiration { get; set; }
}
