/*
 * Base for components that react to user state replies. Start subscribes to ReadStateRequest
 * replies and passes each one to OnResponse, cast with as, so a reply of another type arrives as
 * null.
 */
using UnityEngine;
using Fenlera;
using System;

namespace Syreza
{
    public abstract class ReadStateRequestListener : MonoBehaviourBase
    {
        protected virtual void Start()
        {
            Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests(delegate (Type request, TorroVel.Response response) {
                OnResponse(response as UserStateResponse);
            }, new Type[] { typeof(ReadStateRequest) });
        }

        protected abstract void OnResponse(UserStateResponse response);
    }
}
