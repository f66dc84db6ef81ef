/*
 * Runs a Ferris wheel facility that handles one seat request at a time. Passengers reserve a seat
 * through Receive_RequestEnter or join a leave queue. With a request pending, Update turns the
 * axis, slows it, and stops it with the requested seat at its target angle. It then messages the
 * passenger to board or leave and stays frozen until Receive_EnterFinish or Receive_LeaveFinish
 * arrives, or for at most five seconds. Seat occupancy is kept as a bitmask plus a
 * passenger-to-seat map, hasCalledPassenger works as a lock, and dinoCdMemory keeps recently
 * departed ids out for cd seconds.
 */
namespace Farmland
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Farmland;

    public class FerrisWheelCtrl : MonoBehaviour, IFacility
    {
        /// <summary>
        /// Seat count; Start builds this many arms when the axis has fewer children.
        /// </summary>
        public int num = 6;
        /// <summary>
        /// Cruising rotation in degrees per second; its sign sets the turning direction and the
        /// order in which seats are searched.
        /// </summary>
        public float speed = 50;
        /// <summary>
        /// Seconds a departed dinosaur must wait before IsAvailable(id) accepts it again.
        /// </summary>
        public float cd = 5;
        private class SeatRequest
        {
            public int seatIdx;
            public int type; // 0:enter,1:leave
            public GameObject passenger;
        }
        private class DinoCd
        {
            public int dinoId;
            public float cd;
        }

        private float cdCountDown; // 被调用次数超过6次之后,每个恐龙都需要排队
        private bool countStart; // cd是否开始倒计时,cd开始倒计时,当此设施被调用的次数<=6时,可直接调用,否则需排队
        private List<SeatRequest> seatRequestList = new List<SeatRequest>();
        private Dictionary<GameObject, int> passengerSeatDict = new Dictionary<GameObject, int>();
        private List<DinoCd> dinoCdMemory = new List<DinoCd>(); // 有的恐龙被调用了,有的恐龙能直接排队...
        private Transform axis;
        private Vector3 eulerAngle;
        /// <summary>
        /// Bit i set means seat i is occupied or reserved; allSeatStatus has all num bits set,
        /// which is 63 for six seats.
        /// </summary>
        private int curSeatStatus;
        private int allSeatStatus;
        /// <summary>
        /// The single pending board or leave request; AddRequest replaces it, and Update clears it
        /// once the passenger has been messaged.
        /// </summary>
        private SeatRequest seatRequest;
        private bool enter;
        /// <summary>
        /// Lock held while one passenger is being called or served; Receive_Occupy grants it only
        /// when it is free.
        /// </summary>
        private bool hasCalledPassenger;
        /// <summary>
        /// Set from the moment the wheel halts until the passenger reports finishing; Update does
        /// nothing else while it is set.
        /// </summary>
        private bool waitPassenger;
        private bool slowDown;
        private bool stop;
        private float realSpeed;
        /// <summary>
        /// Timer started after a halt; when it runs out, the locks are released even if no finish
        /// message has arrived.
        /// </summary>
        private float m_intervalTime = 0;
        private Queue<GameObject> enterQuene = new Queue<GameObject>();
        private Queue<GameObject> leaveQuene = new Queue<GameObject>();
        /// <summary>
        /// Axis angle at which the requested seat's arm sits at zero local rotation.
        /// </summary>
        private float stopLerpTargetAngle;

        /// <summary>
        /// 摩天轮为设施,有自己的属性,在dinosaur enter 之后才进行发送
        /// </summary>
        void Start()
        {
            cdCountDown = cd;
            axis = transform.Find("axis_offset/axis");
            // Arms are rebuilt only when there are too few. Each clone is named by its index,
            // which FindSeatTransform relies on, and rotated by -360/num*i, so with six seats arm
            // 2 sits at -120 degrees.
            if (axis.childCount < num)
            {
                for (int i = axis.childCount - 1; i >= 0; --i)
                {
                    GameObject.Destroy(axis.GetChild(i).gameObject);
                }

                GameObject arm = transform.Find("_arm").gameObject;
                arm.SetActive(false);
                GameObject instance = null;
                float angle = 360.0f / num;
                for (int i = 0; i < num; i++)
                {
                    instance = GameObject.Instantiate(arm);
                    instance.transform.SetParent(axis);
                    instance.transform.localPosition = Vector3.zero;
                    instance.transform.localEulerAngles = new Vector3(0, 0, -angle * i);
                    instance.name = i.ToString();
                    instance.transform.localScale = Vector3.one;
                    instance.gameObject.SetActive(true);
                }
            }
            // Builds the full-wheel value that IsAvailable compares against.
            for (int i = 0; i < num; ++i)
            {
                allSeatStatus |= (1 << i);
            }
        }

        void Update()
        {
            // The cooldown clock keeps running even while the wheel is paused.
            UpdateCD();
            // While the post-halt timer runs, the wheel stays frozen.
            if (m_intervalTime > 0)
            {
                m_intervalTime -= Time.deltaTime;

                // 强制解锁...互斥锁的思路是 用定时器保证过一段时间后会解锁 但需要处理好异常情况
                if (m_intervalTime <= 0)
                {
                    waitPassenger = false;
                    hasCalledPassenger = false;
                }
                return;
            }

            if (waitPassenger)
            {
                return;
            }
            UpdateQueue();
            // Stop phase: ease the axis toward the target angle, or resume turning if the request
            // was cleared in the meantime.
            if (stop)
            {
                if (seatRequest == null)
                {
                    stop = false;
                    waitPassenger = false;
                    return;
                }
                eulerAngle.z = Mathf.LerpAngle(eulerAngle.z, stopLerpTargetAngle, Time.deltaTime * 1.0f);
                axis.localEulerAngles = eulerAngle;
                // Within one degree of the target the wheel halts and the passenger is messaged; a
                // finish message or the 5-second timer lets the wheel move again.
                if (Mathf.Abs(Mathf.DeltaAngle(eulerAngle.z, stopLerpTargetAngle)) < 1)
                {
                    stop = false;
                    waitPassenger = true;
                    m_intervalTime = 5;
                    realSpeed = 0;
                    if (seatRequest.type == 0)
                    {
                        Send_BeginEnter(seatRequest.passenger);
                    }
                    else
                    {
                        Send_BeginLeave(seatRequest.passenger);
                    }
                    seatRequest = null;
                }
                return;
            }
            if (slowDown)
            {
                // With a request pending, speed eases toward 50 degrees per second in its current
                // direction before a stop may begin.
                realSpeed = Mathf.Lerp(realSpeed, Mathf.Sign(realSpeed) * 50, Time.deltaTime * 2f);
            }
            else
            {
                realSpeed = Mathf.Lerp(realSpeed, speed, Time.deltaTime * 5);
            }
            eulerAngle = axis.localEulerAngles;
            eulerAngle.z += Time.deltaTime * realSpeed;
            axis.localEulerAngles = eulerAngle;

            if (seatRequest != null)
            {
                // A stop begins only once the speed is at most 50.5 and the requested seat is the
                // next one to come round.
                if (Mathf.Abs(realSpeed) > 50.5f)
                {
                    slowDown = true;
                }
                else
                {
                    if (seatRequest.seatIdx == FindNextSeat(FindCurSeat()))
                    {
                        slowDown = false;
                        stop = true;
                        // With six seats, seat 2 has a target of 120 degrees, which cancels the
                        // -120 degree rotation of its arm.
                        stopLerpTargetAngle = 360.0f / num * seatRequest.seatIdx;
                    }
                }
            }
        }

        void UpdateQueue()
        {
            // A leave call is made only when no request is pending and the lock is free; taking
            // the lock here holds other passengers off until the leaver finishes or is released.
            if (seatRequest != null || hasCalledPassenger)
            {
                return;
            }
            hasCalledPassenger = true;
            if (leaveQuene.Count > 0)
            {
                GameObject go = leaveQuene.Dequeue();
                Send_CanLeave(go);
            }
            else
            {
                hasCalledPassenger = false;
            }
        }

        void UpdateCD()
        {
            // dinoCdMemory is in departure order. Each entry's cd is its expiry measured from when
            // the current countdown began, and cdCountDown counts down to the head entry's expiry.
            if (!countStart)
            {
                return;
            }
            cdCountDown -= Time.deltaTime;
            if (cdCountDown > 0)
            {
                return;
            }
            // cd时间到了
            for (int i = 1; i < dinoCdMemory.Count; ++i)
            {
                // When the head expires, each later entry is shifted by the head's value plus the
                // overshoot below zero. Example with cd 5: a departure at countdown 5 stores 5,
                // and one at countdown 3 stores 7; when the countdown passes 0, the second entry
                // becomes about 2 and is the new countdown.
                dinoCdMemory[i].cd -= (dinoCdMemory[0].cd - cdCountDown);
            }

            dinoCdMemory.RemoveAt(0);
            // Entries that have expired by then are dropped together; with none left, the clock
            // resets to cd and stops.
            while (dinoCdMemory.Count > 0 && dinoCdMemory[0].cd <= 0)
            {
                dinoCdMemory.RemoveAt(0);
            }
            if (dinoCdMemory.Count > 0)
            {
                cdCountDown = dinoCdMemory[0].cd;
            }
            else
            {
                cdCountDown = cd;
                countStart = false;
            }
        }

        Transform FindSeatTransform(int seatIdx)
        {
            // Seat arms are named by index, so seat 3 resolves to the 3/link child of the axis.
            Transform Arm = axis.Find(seatIdx + "/link/");
            return Arm;
        }

        public void AddRequest(int seat, GameObject p, int type)
        {
            SeatRequest sr = new SeatRequest();
            sr.seatIdx = seat;
            sr.passenger = p;
            sr.type = type;
            // Any pending request is replaced.
            seatRequest = sr;
        }

        int FindCurSeat()
        {
            int result = 0;
            // Splits the axis angle into num sectors: with six seats at 130 degrees, the result is
            // 2 for positive speed and 3 otherwise, wrapped by num.
            float euler = axis.localEulerAngles.z;
            float angle = 360.0f / num;
            if (euler < 0)
            {
                euler += 360;
            }
            if (speed > 0)
            {
                result = (int)(euler / angle);
            }
            else
            {
                result = (int)(euler / angle) + 1;
            }
            result %= num;
            return result;
        }

        int FindNextSeat(int curSeat)
        {
            int result = 0;
            // Steps one seat in the turning direction: from seat 2 of six, that is 3 for positive
            // speed and 1 for negative speed.
            if (speed < 0)
            {
                result = curSeat + num - 1;
            }
            else
            {
                result = curSeat + 1;
            }
            result %= num;
            return result;
        }

        /// <summary>
        /// Steps one seat against the turning direction.
        /// </summary>
        int FindPreSeat(int curSeat)
        {
            int result = 0;
            if (speed < 0)
            {
                result = curSeat + 1;
            }
            else
            {
                result = curSeat + num - 1;
            }
            result %= num;
            return result;
        }

        int FindNextEmptySeat()
        {
            int result = 0;
            // Orders seats starting from the current one, then moves the first two entries to the
            // end so those seats are tried last. With positive speed, six seats and current seat
            // 2, the order 3,4,5,0,1,2 becomes 5,0,1,2,3,4, and the first free seat in it is
            // chosen.
            List<int> seatList = GetSeatList(speed > 0);
            int seatIdx = seatList[0];
            seatList.RemoveAt(0);
            seatList.Add(seatIdx);
            // 当前座位或下一个座位（无论占用否）,正在离开的话 是不能获得座位的
            seatIdx = seatList[0];
            seatList.RemoveAt(0);
            seatList.Add(seatIdx);
            string ss = string.Empty;
            for (int i = 0; i < num; ++i)
            {
                ss += (seatList[i].ToString());
            }
            Utility.Log(ss);
            // If every seat is taken the result stays 0; Receive_RequestEnter checks IsAvailable
            // first.
            for (int i = 0; i < num; ++i)
            {
                if ((curSeatStatus & (1 << seatList[i])) == 0)
                {
                    result = seatList[i];
                    break;
                }
            }
            return result;
        }

        List<int> GetSeatList(bool anticlockwise)
        {
            List<int> result = new List<int>();
            int curSeat = FindCurSeat();
            // For true, the list runs upward from the seat after the current one and ends with the
            // current seat; for false, it runs downward starting at the current seat.
            if (anticlockwise)
            {
                for (int i = curSeat + 1; i < num; ++i)
                {
                    result.Add(i);
                }
                for (int i = 0; i <= curSeat; ++i)
                {
                    result.Add(i);
                }
            }
            else
            {
                for (int i = curSeat; i >= 0; --i)
                {
                    result.Add(i);
                }
                for (int i = num - 1; i > curSeat; --i)
                {
                    result.Add(i);
                }
            }
            return result;
        }

        void TakeSeat(GameObject obj, int seat)
        {
            // Dictionary.Add throws if the passenger already holds a seat, so a passenger must
            // leave before entering again.
            passengerSeatDict.Add(obj, seat);
            curSeatStatus |= 1 << seat;

        }

        void ReleaseSeat(GameObject obj)
        {
            // Passengers without a seat are ignored.
            if (passengerSeatDict.ContainsKey(obj) == false)
            {
                return;
            }
            int seat = passengerSeatDict[obj];
            passengerSeatDict.Remove(obj);
            curSeatStatus &= ~(1 << seat);
        }

        int GetSeat(GameObject obj)
        {
            if (passengerSeatDict.ContainsKey(obj) == false)
            {
                // -1 marks a passenger without a seat.
                return -1;
            }
            return passengerSeatDict[obj];
        }

        public Vector3 GetEntryPos()
        {
            Transform trans = transform.Find("entry");
            return trans.position;
        }
        public Vector3 GetEntryDir()
        {
            Transform trans = transform.Find("entry");
            return trans.forward;
        }

        public Transform GetShowPos()
        {
            return transform.Find("entry");
        }

        public Transform GetCameraPos()
        {
            return transform.Find("camera");
        }

        public bool IsAvailable()
        {
            // False only when every seat bit is set, which includes seats reserved by pending
            // requests.
            return !(curSeatStatus == allSeatStatus);
        }

        public bool IsAvailable(int id)
        {
            if (!IsAvailable())
            {
                return false;
            }
            if (hasCalledPassenger)
            {
                return false;
            }
            // A dinosaur still in cooldown memory is refused.
            for (int i = 0; i < dinoCdMemory.Count; i++)
            {
                if (id == dinoCdMemory[i].dinoId)
                {
                    return false;
                }
            }

            return true;
        }

        public bool Receive_Occupy(GameObject obj)
        {
            if (!hasCalledPassenger)
            {
                hasCalledPassenger = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 请求进入
        /// </summary>
        /// <param name="obj"></param>
        public void Receive_RequestEnter(GameObject obj)
        {
            if (!IsAvailable())
            {
                return;
            }
            int seat = FindNextEmptySeat();
            // The seat is reserved at request time, before the wheel reaches it, so a later
            // request cannot pick the same seat.
            AddRequest(seat, obj, 0);
            TakeSeat(obj, seat);
        }

        /// <summary>
        /// 请求离开
        /// </summary>
        /// <param name="obj"></param>
        public void Receive_RequestLeave(GameObject obj)
        {
            int seat = GetSeat(obj);
            // The passenger's own seat becomes the stop target.
            AddRequest(seat, obj, 1);
        }

        /// <summary>
        /// 进入
        /// 摩天轮开始转动
        /// </summary>
        /// <param name="obj"></param>
        public void Receive_EnterFinish(GameObject obj)
        {
            waitPassenger = false;
            Transform trans = FindSeatTransform(GetSeat(obj));
            // Parenting to the seat's link keeps the passenger's world position, and the passenger
            // then rides with the wheel.
            obj.transform.SetParent(trans, true);
            hasCalledPassenger = false;
            m_intervalTime = 0;
        }

        /// <summary>
        /// 离开成功
        /// 摩天轮摆正位置然后开始转动
        /// 成功之后给候选者发送
        /// </summary>
        /// <param name="obj"></param>
        public void Receive_LeaveFinish(GameObject obj, int id)
        {
            DinoCd dinoCd = new DinoCd();
            dinoCd.dinoId = id;
            // Stored as cd plus the time already elapsed on the running countdown; UpdateCD
            // rebases entries as the head expires.
            dinoCd.cd = cd + cd - cdCountDown;
            dinoCdMemory.Add(dinoCd);
            countStart = true;
            waitPassenger = false;
            // Unparenting and clearing the seat bit free the seat, and clearing the lock and timer
            // lets Update resume at once.
            obj.transform.SetParent(null);
            ReleaseSeat(obj);
            hasCalledPassenger = false;
            m_intervalTime = 0;
        }

        public void Send_BeginEnter(GameObject obj)
        {
            // SendMessage calls the named method on the passenger's components, so these names
            // must match methods on the passenger.
            obj.SendMessage("BeginEnter", "inFerriswheel");
        }
        public void Send_BeginLeave(GameObject obj)
        {
            obj.SendMessage("BeginLeave", "out");
        }

        public GameObject GetMode()
        {
            return this.gameObject;
        }

        public void Receive_AddLeaveQueue(GameObject obj)
        {
            // A passenger is queued only once; UpdateQueue calls passengers in arrival order.
            if (!leaveQuene.Contains(obj))
            {
                leaveQuene.Enqueue(obj);
            }
        }

        public void Send_CanLeave(GameObject obj)
        {
            obj.SendMessage("CanLeave");
        }

        public void Receive_Release(GameObject obj)
        {
            // Only a non-null passenger releases the lock.
            if (obj != null) hasCalledPassenger = false;
        }

        public void Receive_ShowDinosaur(GameObject obj)
        {
            // This shared flag is also what CheckFacilityDistance reads to enable its see-through
            // shading.
            Singleton<HugeHabitatDinosaurMgr>.Instance.ShowDinosaur = true;
            if (leaveQuene.Contains(obj))
            {
                // Rebuilds the leave queue without this passenger, keeping the others in order.
                Queue<GameObject> newQuit = new Queue<GameObject>();
                while (leaveQuene.Count > 0)
                {
                    GameObject dinoNode = leaveQuene.Dequeue();
                    if (dinoNode != obj)
                    {
                        newQuit.Enqueue(dinoNode);
                    }
                }
                while (newQuit.Count > 0)
                {
                    leaveQuene.Enqueue(newQuit.Dequeue());
                }
            }
            // Dropping the passenger's pending request makes a stopping wheel resume turning in
            // Update.
            if (seatRequest != null && seatRequest.passenger == obj)
            {
                seatRequest = null;
            }
            int index = GetSeat(obj);
            ReleaseSeat(obj);
            // The passenger is placed at the entry transform's origin, facing its forward
            // direction.
            obj.transform.SetParent(GetShowPos());
            obj.transform.localPosition = Vector3.zero;
            obj.transform.forward = GetShowPos().forward;
        }
    }
}
