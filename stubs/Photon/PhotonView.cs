// Stand-in for Photon PUN classic's PhotonView: a networked object's id and owner, and RPCs by method name.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID;
    public bool isMine;
    public PhotonPlayer owner;

    // All runs it here at once and on the copy on the other client; Others only there.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.All) Call(methodName, _ => parameters);
        PhotonNetwork.Send(new JsonObject { ["op"] = "rpc", ["view"] = viewID, ["method"] = methodName, ["args"] = JsonSerializer.SerializeToNode(parameters) });
    }

    // Runs the method on every behaviour of the object that has it; args gives the arguments for its parameters.
    internal void Call(string methodName, Func<ParameterInfo[], object[]> args)
    {
        foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) m.Invoke(b, args(m.GetParameters()));
        }
    }
}
