/*
 * Carries an IP address, user id and password as settable properties.
 */
namespace Draviria.Server.WebService.Impl
{
    public class UserCredentials
    {
        public string IPAddress { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
    }
}
