/*
 * Connects to a UNC share with the given credentials through a NetUse object and reports the
 * outcome as true or false plus a message, without throwing. Inputs are checked in a fixed order
 * (path, UNC form, domain, user, password), and the first gap ends the call. After NetUse
 * succeeds, listing the share's folders proves access. After it fails, NetUse.LastError is turned
 * into readable text.
 */
using System;
using System.IO;

namespace LanvoLix.Common.Net
{
    public static class RemoteShare
    {
        /// <summary>
        /// One NetUse is shared by every call to the shorter overload, so those calls share its
        /// LastError. Pass a separate instance to the longer overload to keep them apart.
        /// </summary>
        private static NetUse unc = new NetUse();

        public static bool Connect2UNC(
             string remoteSharePath,
             string remoteShareDomain,
             string remoteShareUsername,
             string remoteSharePassword,
             out string message)
        {
            return Connect2UNC(unc, remoteSharePath, remoteShareDomain, remoteShareUsername, remoteSharePassword, out message);
        }
        public static bool Connect2UNC(
            NetUse netUse,
            string remoteSharePath,
            string remoteShareDomain,
            string remoteShareUsername,
            string remoteSharePassword,
            out string message)
        {
            message = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(remoteSharePath))
                {
                    message = "Missing UNC path";
                    return false;
                }
                // A relative or malformed path makes this constructor throw, and the outer catch
                // returns the exception's text as the message.
                var uncPath = new Uri(remoteSharePath);
                if (!uncPath.IsUnc)
                {
                    message = "Not a valid UNC path";
                    return false;
                }
                if (string.IsNullOrEmpty(remoteShareDomain))
                {
                    message = "Missing domain name";
                    return false;
                }
                if (String.IsNullOrEmpty(remoteShareUsername))
                {
                    message = "Missing user name";
                    return false;
                }
                if (String.IsNullOrEmpty(remoteSharePassword))
                {
                    message = "Missing password";
                    return false;
                }

                if (netUse.NetUseWithCredentials(remoteShareDomain, remoteShareUsername, remoteSharePassword, remoteSharePath))
                {
                    try
                    {
                        // The listing is discarded; it only checks that the share can be read over
                        // the new connection.
                        Directory.GetDirectories(remoteSharePath);
                        message = String.Format("Access Granted to: {0}", remoteSharePath);
                        return true;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        message = String.Format("Access Denied to: {0}", remoteSharePath);
                        return false;
                    }
                    catch (Exception exc)
                    {
                        message = exc.Message;
                        return false;
                    }
                }

                string auxMessage = null;
                // These are Windows error codes. 53 and 67 both mean the network path was not
                // found, 1219 is a clash with an existing connection under another user, and 1326
                // is a bad user name or password. Any other code is shown as its number.
                switch(netUse.LastError)
                {
                    case 53:
                        auxMessage = "Network path not found";
                        break;
                    case 67:
                        auxMessage = "Network path not found";
                        break;
                    case 87:
                        auxMessage = "Parameter is incorrect";
                        break;
                    case 1219:
                        auxMessage = "Multiple connections to a server or shared resource by the same user, using more than one user name, are not allowed. Disconnect all previous connections to the server or shared resource and try again.";
                        break;
                    case 1326:
                        auxMessage = "Username or password is incorrect";
                        break;
                    default:
                        auxMessage = netUse.LastError.ToString();
                        break;
                }
                message = String.Format("RemoteShare Error: {0}", auxMessage);
                return false;

            }
            catch (Exception exc)
            {
                message = exc.Message;
                return false;
            }
        }
    }
}
