// Stand-in for the Photon client library. The game server is not rebuilt: the peer records each
// operation that the client sends, in order, and the host hands the server's responses over.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte parameterCode]
        {
            get
            {
                object value;
                Parameters.TryGetValue(parameterCode, out value);
                return value;
            }
        }
    }

    public class PhotonPeer
    {
        public readonly List<OperationRequest> Sent = new List<OperationRequest>();

        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            Sent.Add(new OperationRequest { OperationCode = customOpCode, Parameters = customOpParameters });
            return true;
        }
    }
}
