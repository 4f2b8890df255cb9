// Stand-in for the game's own server: listens on 127.0.0.1 and answers ConnectionManager's requests from memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Google.Protobuf;
using Ralrevan.Gameserver.Base.Proto;

namespace GameServer
{
    public static class Program
    {
        /// <summary>
        /// The port the shipped tuning names in ServerURLs.ApiPort.
        /// </summary>
        public const ushort iDefaultPort = 47610;

        /// <summary>
        /// The lines typed on standard input take the server down ("stop") and bring it back
        /// ("start") on its port, with its users, towns and saves kept.
        /// </summary>
        public static void Main(string[] ary_strArgs)
        {
            int iPort = Start(ary_strArgs.Length > 0 ? ushort.Parse(ary_strArgs[0]) : iDefaultPort);
            bool bRunning = true;
            string strLine;
            while ((strLine = Console.ReadLine()) != null)
            {
                if (strLine.Trim() == (bRunning ? "stop" : "start"))
                {
                    if (bRunning)
                    {
                        Stop(iPort);
                    }
                    else
                    {
                        Start((ushort)iPort);
                    }
                    bRunning = !bRunning;
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on 127.0.0.1 at iPort (0 takes a free port) and accepts clients on a background
        /// thread; returns the port listened on.
        /// </summary>
        public static int Start(ushort iPort)
        {
            RSA pKey = RSA.Create();
            pKey.ImportFromPem(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerKey.pem")));
            Console.WriteLine("Key modulus (ServerURLs.Keys): " + Convert.ToBase64String(pKey.ExportParameters(false).Modulus));

            TcpListener pListener = new TcpListener(IPAddress.Loopback, iPort);
            pListener.Start();
            int iListening = ((IPEndPoint)pListener.LocalEndpoint).Port;
            Console.WriteLine("Game server stand-in listening on 127.0.0.1:" + iListening);
            World.Get.StartTimer();
            List<Connection> lst_pConnections = new List<Connection>();
            lock (s_dct_iPort_to_pConnections)
            {
                s_dct_iPort_to_pListener[iListening] = pListener;
                s_dct_iPort_to_pConnections[iListening] = lst_pConnections;
            }
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Socket pSocket = pListener.AcceptSocket();
                        Connection pConnection = new Connection(pSocket, pKey);
                        lock (s_dct_iPort_to_pConnections)
                        {
                            lst_pConnections.Add(pConnection);
                        }
                        new Thread(pConnection.Run) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                    // Stop ended the listening.
                }
            }) { IsBackground = true }.Start();
            return iListening;
        }

        /// <summary>
        /// Stops listening on iPort and closes its clients' sockets, as a server that goes down
        /// does; the users, towns and saves stay, so a Start on the same port brings it back.
        /// </summary>
        public static void Stop(int iPort)
        {
            lock (s_dct_iPort_to_pConnections)
            {
                s_dct_iPort_to_pListener[iPort].Stop();
                foreach (Connection pConnection in s_dct_iPort_to_pConnections[iPort])
                {
                    pConnection.Close();
                }
                s_dct_iPort_to_pListener.Remove(iPort);
                s_dct_iPort_to_pConnections.Remove(iPort);
            }
        }

        private static readonly Dictionary<int, TcpListener> s_dct_iPort_to_pListener = new Dictionary<int, TcpListener>();
        private static readonly Dictionary<int, List<Connection>> s_dct_iPort_to_pConnections = new Dictionary<int, List<Connection>>();
    }

    /// <summary>
    /// One client socket. Frames are a 3-byte little-endian length and a Request; every frame is
    /// signed with HMAC-SHA256 over the command (4 bytes LE), the data and the sequence (4 bytes LE),
    /// keyed with the secret the client sent RSA-OAEP-encrypted in its first request.
    /// </summary>
    public class Connection
    {
        private const uint iResponseCommand = 0;
        private const uint iPreemptedCommand = 1;

        private Socket m_pSocket;
        private NetworkStream m_pStream;
        private RSA m_pKey;
        private HMACSHA256 m_pHmac;
        private uint m_iClientSequence;
        private uint m_iServerSequence;
        private object m_pWriteLock = new object();

        public Player Player;
        public ByteString WatchedWorld;
        public System.Collections.Generic.HashSet<ByteString> WatchedUsers = new System.Collections.Generic.HashSet<ByteString>();

        public Connection(Socket pSocket, RSA pKey)
        {
            m_pSocket = pSocket;
            m_pSocket.NoDelay = true;
            m_pSocket.SendTimeout = 30000;
            m_pStream = new NetworkStream(pSocket);
            m_pKey = pKey;
        }

        public void Run()
        {
            try
            {
                if (Authenticate(ReadFrame()))
                {
                    Request pRequest;
                    while ((pRequest = ReadFrame()) != null)
                    {
                        if (!CheckSignature(pRequest))
                        {
                            SendResponse((int)ResponseCode.invalidSignature, "Invalid signature", null);
                            break;
                        }
                        if (pRequest.Sequence != m_iClientSequence)
                        {
                            SendResponse((int)ResponseCode.invalidParameter, "Invalid sequence number", null);
                            break;
                        }
                        ++m_iClientSequence;
                        lock (World.Lock)
                        {
                            World.Reply pReply = World.Get.Handle(this, pRequest.Command, pRequest.Data);
                            Console.WriteLine(World.CommandName(pRequest.Command) + " -> " + pReply.iCode + (pReply.strMessage != null ? " " + pReply.strMessage : ""));
                            SendResponse(pReply.iCode, pReply.strMessage, pReply.pData);
                            World.Get.FlushBroadcasts();
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is InvalidProtocolBufferException || e is CryptographicException)
            {
                Console.WriteLine("Connection dropped: " + e.Message);
            }
            finally
            {
                lock (World.Lock)
                {
                    World.Get.Disconnected(this);
                }
                m_pSocket.Close();
            }
        }

        /// <summary>
        /// The first frame is authenticate, reopen or createUser. The client's sequence number in it
        /// is the first sequence of the frames sent back; the reply names the client's next one.
        /// </summary>
        private bool Authenticate(Request pRequest)
        {
            if (pRequest == null)
            {
                return false;
            }
            ByteString pEncrypted;
            uint iServerSequence;
            ulong iSessionId = 0;
            switch ((AuthCommands)pRequest.Command)
            {
                case AuthCommands.authenticate:
                    AuthData pAuthData = AuthData.Parser.ParseFrom(pRequest.Data);
                    pEncrypted = pAuthData.AnonymousId;
                    iServerSequence = pAuthData.SequenceNumber;
                    break;
                case AuthCommands.createUser:
                    CreateUserData pCreateData = CreateUserData.Parser.ParseFrom(pRequest.Data);
                    pEncrypted = pCreateData.AnonymousId;
                    iServerSequence = pCreateData.SequenceNumber;
                    break;
                case AuthCommands.reopen:
                    ReopenAuthData pReopenData = ReopenAuthData.Parser.ParseFrom(pRequest.Data);
                    pEncrypted = pReopenData.AnonymousId;
                    iServerSequence = pReopenData.SequenceNumber;
                    iSessionId = pReopenData.SessionId;
                    break;
                default:
                    return false;
            }
            byte[] ary_bySecret = m_pKey.Decrypt(pEncrypted.ToByteArray(), RSAEncryptionPadding.OaepSHA1);
            m_pHmac = new HMACSHA256(ary_bySecret);
            m_iServerSequence = iServerSequence;
            if (!CheckSignature(pRequest))
            {
                SendResponse((int)ResponseCode.invalidSignature, "Invalid signature", null);
                return false;
            }
            m_iClientSequence = (uint)RandomNumberGenerator.GetInt32(int.MaxValue);

            lock (World.Lock)
            {
                World.Reply pReply = World.Get.Login(this, (AuthCommands)pRequest.Command, ByteString.CopyFrom(ary_bySecret), iSessionId, m_iClientSequence);
                Console.WriteLine(((AuthCommands)pRequest.Command) + " -> " + pReply.iCode + (pReply.strMessage != null ? " " + pReply.strMessage : "") + (pReply.iCode == 0 ? " (town recovery code " + World.RecoveryCode(Player.Current) + ")" : ""));
                SendResponse(pReply.iCode, pReply.strMessage, pReply.pData);
                return pReply.iCode == 0;
            }
        }

        public void SendResponse(int iCode, string strMessage, IMessage pData)
        {
            Response pResponse = new Response();
            pResponse.ResponseCode = iCode;
            pResponse.Message = strMessage ?? string.Empty;
            if (pData != null)
            {
                pResponse.Data = pData.ToByteString();
            }
            Send(iResponseCommand, pResponse);
        }

        /// <summary>
        /// Tells a connection whose player logged in elsewhere that its login ended, then closes it.
        /// </summary>
        public void Preempt()
        {
            try
            {
                Send(iPreemptedCommand, null);
                m_pSocket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Ends the connection from the server's side: the client reads the end of the stream.
        /// </summary>
        public void Close()
        {
            try
            {
                m_pSocket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        public void Send(uint iCommand, IMessage pData)
        {
            lock (m_pWriteLock)
            {
                Request pFrame = new Request();
                pFrame.Command = iCommand;
                if (pData != null)
                {
                    pFrame.Data = pData.ToByteString();
                }
                pFrame.Sequence = m_iServerSequence++;
                pFrame.Signature = ByteString.CopyFrom(Sign(pFrame));
                byte[] ary_byFrame = pFrame.ToByteArray();
                byte[] ary_byOut = new byte[3 + ary_byFrame.Length];
                ary_byOut[0] = (byte)ary_byFrame.Length;
                ary_byOut[1] = (byte)(ary_byFrame.Length >> 8);
                ary_byOut[2] = (byte)(ary_byFrame.Length >> 16);
                Array.Copy(ary_byFrame, 0, ary_byOut, 3, ary_byFrame.Length);
                m_pStream.Write(ary_byOut, 0, ary_byOut.Length);
            }
        }

        private Request ReadFrame()
        {
            byte[] ary_bySize = new byte[3];
            if (!ReadFully(ary_bySize))
            {
                return null;
            }
            byte[] ary_byFrame = new byte[ary_bySize[0] | (ary_bySize[1] << 8) | (ary_bySize[2] << 16)];
            if (!ReadFully(ary_byFrame))
            {
                return null;
            }
            return Request.Parser.ParseFrom(ary_byFrame);
        }

        private bool ReadFully(byte[] ary_byBuffer)
        {
            int iRead = 0;
            while (iRead < ary_byBuffer.Length)
            {
                int iCount = m_pStream.Read(ary_byBuffer, iRead, ary_byBuffer.Length - iRead);
                if (iCount == 0)
                {
                    return false;
                }
                iRead += iCount;
            }
            return true;
        }

        private byte[] Sign(Request pRequest)
        {
            byte[] ary_byInput = new byte[4 + pRequest.Data.Length + 4];
            BitConverter.TryWriteBytes(new Span<byte>(ary_byInput, 0, 4), pRequest.Command);
            pRequest.Data.CopyTo(ary_byInput, 4);
            BitConverter.TryWriteBytes(new Span<byte>(ary_byInput, 4 + pRequest.Data.Length, 4), pRequest.Sequence);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(ary_byInput, 0, 4);
                Array.Reverse(ary_byInput, 4 + pRequest.Data.Length, 4);
            }
            return m_pHmac.ComputeHash(ary_byInput);
        }

        private bool CheckSignature(Request pRequest)
        {
            return CryptographicOperations.FixedTimeEquals(Sign(pRequest), pRequest.Signature.Span);
        }
    }
}
