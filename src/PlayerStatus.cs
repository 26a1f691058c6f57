/*
 * Static holder for the current session id and a flag marking it invalid.
 */
using UnityEngine;
using ObriTro;

public static class PlayerStatus {

    public static string SessionId { get; set; }
    public static bool SessionInvalid { get; set; }

}
