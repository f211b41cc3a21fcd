// Stand-in for the game's code-redeem (CD key) server. This is not the original service: like a
// licence server that knows no keys, it refuses every key it is given.
using System;
using UnityEngine;

public static class RedeemServer
{
    /// <summary>Answers false at once: no key is accepted.</summary>
    public static void Redeem(string key, Action<bool> answer)
    {
        Debug.Log("RedeemServer: refused key " + key);
        if (answer != null)
            answer(false);
    }
}
