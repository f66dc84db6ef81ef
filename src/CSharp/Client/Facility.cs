/*
 * Declares two contracts with no implementation. IFacility groups queries, requests and
 * notifications that each take the requesting GameObject, plus outgoing Send_ messages. IState
 * gives an object the lifecycle steps Init, Enter, Leave and Destroy, and an untyped OnEvent.
 */
using UnityEngine;

namespace Farmland
{
    public interface IFacility
    {
        // Query
        Vector3 GetEntryPos();
        Vector3 GetEntryDir();
        bool IsAvailable();
        /// <summary>
        /// Overload of IsAvailable that also takes an int id; how the id narrows the check is left
        /// to each implementer.
        /// </summary>
        bool IsAvailable(int id);
        GameObject GetMode();
        Transform GetShowPos();
        Transform GetCameraPos();

        // Activity request
        bool Receive_Occupy(GameObject obj);
        void Receive_RequestEnter(GameObject obj);
        void Receive_RequestLeave(GameObject obj);

        void Receive_EnterFinish(GameObject obj);
        /// <summary>
        /// The only Receive_ member that takes an int id as well as the object.
        /// </summary>
        void Receive_LeaveFinish(GameObject obj, int id);
        void Receive_AddLeaveQueue(GameObject obj);

        // Notification
        void Receive_ShowDinosaur(GameObject obj);   //显示不参与当前逻辑处理
        void Receive_Release(GameObject obj);

        // Message
        void Send_BeginEnter(GameObject obj);
        void Send_BeginLeave(GameObject obj);
        void Send_CanLeave(GameObject obj);
    }

    public interface IState
    {
        void Init();

        void Enter();

        void Leave();

        void Destroy();

        /// <summary>
        /// Takes a plain object, so each implementer must test and cast the event itself, including
        /// null and unknown types.
        /// </summary>
        void OnEvent(object e);
    }
}
