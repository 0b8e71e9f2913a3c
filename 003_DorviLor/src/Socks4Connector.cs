/*
 * Opens a TCP connection to a target through a SOCKS4 proxy. Connect opens a socket to the proxy,
 * and SendConnectRequest sends a request built by BuildRequest and checks the 8-byte reply. Any
 * failure shuts down and disposes the socket before the exception is rethrown. Only IPv4 targets
 * can be reached, because the request carries the first IPv4 address the target host resolves to.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

internal sealed class Socks4Connector : ConnectorBase
{
  public Socks4Connector(ProxyEndpoint endpoint)
    : base(endpoint)
  { }

  public override Socket Connect(SocksRequest request)
  {
    Socket socket = ConnectSocket(request.GetProxyHost(), request.GetProxyPort(), request.GetTimeout());

    try
    {
      SendConnectRequest(request, socket);
      return socket;
    }
    catch (Exception)
    {
      // The socket is closed here on any failure, so Connect only returns a socket whose request
      // was granted.
      try
      {
        socket.Shutdown(SocketShutdown.Both);
      }
      catch (SocketException)
      {
        // An already broken connection cannot be shut down; the socket is still disposed below.
      }
      socket.Dispose();
      throw;
    }
  }

  private void SendConnectRequest(SocksRequest request, Socket socket)
  {
    byte[] message = BuildRequest(request.GetTargetHost(), (ushort)request.GetTargetPort(), request.GetUserId());
    SocketHelper.SendAll(socket, message);

    // The first reply byte must be 0; any other value is rejected before the status byte is read.
    if (ConnectorBase.ReceiveByte(socket, request.GetTimeout()) != 0)
    {
      throw new AppException(ObfuscatedStringCache.GetString(667328782));
    }

    byte status = ConnectorBase.ReceiveByte(socket, request.GetTimeout());

    switch (status)
    {
      // 90 grants the request. The remaining 6 reply bytes, the port and address, are read and
      // discarded so the socket is left positioned at the target's data.
      case 90:
        byte[] remainder = new byte[6];
        ConnectorBase.ReceiveBytes(socket, remainder, 0, remainder.Length, request.GetTimeout());
        return;
      // 91, 92 and 93 are the protocol's refusal codes, each with its own message; any other
      // status is also an error.
      case 91:
        throw new AppException(ObfuscatedStringCache.GetString(667328814));
      case 92:
        throw new AppException(ObfuscatedStringCache.GetString(667328841));
      case 93:
        throw new AppException(ObfuscatedStringCache.GetString(667328926));
      default:
        throw new AppException(ObfuscatedStringCache.GetString(667329001));
    }
  }

  private static byte[] BuildRequest(string host, ushort port, string userId)
  {
    byte[] address = ResolveIPv4(host);
    byte[] user = GetUserIdBytes(userId);
    // 4 fixed bytes for version, command and port, then 4 address bytes, the user id and a
    // terminating zero. For example, user id "ab" gives 4+4+2+1 = 11 bytes.
    byte[] message = new byte[4 + address.Length + user.Length + 1];
    int offset = 0;

    // Protocol version 4 and command 1, which is connect.
    message[offset++] = 4;
    message[offset++] = 1;
    // The port fills bytes 2 and 3, the address follows at byte 4.
    ByteHelper.WriteUInt16(port, message, offset);
    offset += 2;
    Buffer.BlockCopy(address, 0, message, offset, address.Length);
    offset += address.Length;
    Buffer.BlockCopy(user, 0, message, offset, user.Length);
    offset += user.Length;
    // The user id is zero-terminated, as the protocol requires.
    message[offset] = 0;

    return message;
  }

  private static byte[] ResolveIPv4(string host)
  {
    // Takes the first InterNetwork address in resolver order; a host with no IPv4 address throws.
    foreach (IPAddress address in DnsResolver.Resolve(host))
    {
      if (address.AddressFamily == AddressFamily.InterNetwork)
      {
        return address.GetAddressBytes();
      }
    }

    throw new AppException(string.Format(ObfuscatedStringCache.GetString(667329035), host));
  }

  private static byte[] GetUserIdBytes(string userId)
  {
    if (userId == null)
    {
      // A null user id sends only the terminating zero.
      return EmptyArray<byte>.Empty;
    }

    // Encoding.ASCII turns any non-ASCII character into '?'.
    return Encoding.ASCII.GetBytes(userId);
  }
}
