/*
 * Sends a TURN request through the shared controller's Photon peer.
 */
using System.Collections.Generic;

public static class MessageSender
{
    public static void MTurn(Dictionary<byte, object> parameters)
    {
        GameController.Instance.Peer.OpCustom((byte)OperationCode.TURN, parameters, true);
    }
}
