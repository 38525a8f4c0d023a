/*
 * Declares asynchronous sign-in, sign-out, token issuing and validation, and password reset
 * operations.
 */
using System.Threading.Tasks;

public interface ILoginService
{
    Task<bool> Login(string token);
    Task<LoginResult> GetNewToken(string user, string pass);
    Task Logout();
    Task<bool> ValidateToken(string token);
    Task<bool> ValidateTokenRestorePassword(string token);
    Task<bool> ResetPassword(string token, string newPassword);
}
