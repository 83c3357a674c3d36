/*
 * Lets the player fling the wheel by dragging on it, lands it on a reward sector, and holds reward
 * amounts received as SFS data. Update tracks the pointer's clockwise angle around the wheel
 * centre and turns the wheel by hand while dragging. On release it starts a spin and calls
 * DailyRewardManager to send the rotation request. StopRotating later maps a reward type to a
 * random angle inside its sector and hands it to WheelOfFortune for braking. The static Set
 * methods fill shared tables that the static getters read by index, so they must run before any
 * getter.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using Pirates;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

namespace melritec.unity.pirates.wheelOgFortune
{
    public class WheelOfFortuneController : MonoBehaviour
    {
        public WheelOfFortune FortuneWheel;

        private bool m_IsDraging;
        private bool m_CanDrag;

        public bool CanDrag
        {
            get { return m_CanDrag; }
            set { m_CanDrag = value; }
        }

        private float m_DragAngle;
        private float m_DeltaAngle;
        private Ray m_Ray;
        private RaycastHit m_HitInfo;

        private Vector3 m_CurPos;

        /// <summary>
        /// These are release speeds in degrees per frame. At or below the minimum no spin starts,
        /// and above the maximum the speed is capped.
        /// </summary>
        private float m_MinRotatingAngle = 1f;
        private float m_MaxRotatingAngle = 20f;

        private float GetAngleDelta()
        {
            Vector3 vectA = (Input.mousePosition - UICamera.currentCamera.WorldToScreenPoint(FortuneWheel.transform.position));
            float angle = (Mathf.Atan2(vectA.x, vectA.y) * Mathf.Rad2Deg);
            return (angle - (360 - FortuneWheel.transform.localEulerAngles.z)) % 360;
        }

        private const string WHEEL_COLLIDER_TAG = "WheelOfFortune";


        void Update()
        {
            // A drag starts only on a press that hits the tagged wheel collider while dragging is
            // allowed and the wheel is not spinning. Camera movement is blocked for the drag.
            if (Input.GetMouseButtonDown(0))
            {
                m_Ray = IslandUIManager.Instance.cam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(m_Ray, out m_HitInfo) && m_HitInfo.collider.CompareTag(WHEEL_COLLIDER_TAG) && m_CanDrag
                    && !FortuneWheel.IsRotating)
                {
                    CameraManager.BlockMoving = true;
                    m_IsDraging = true;
                    Vector3 vectA = (Input.mousePosition - UICamera.currentCamera.WorldToScreenPoint(FortuneWheel.transform.position));
                    // Atan2(x, y) measures the pointer clockwise from screen up, so a point right
                    // of centre reads 90.
                    m_DragAngle = (Mathf.Atan2(vectA.x, vectA.y) * Mathf.Rad2Deg);
                    m_DragAngle = ClampAngle(m_DragAngle);
                }
            }
            if (Input.GetMouseButton(0) && m_IsDraging)
            {
                Vector3 vectA = (Input.mousePosition - UICamera.currentCamera.WorldToScreenPoint(FortuneWheel.transform.position));
                var angle = (Mathf.Atan2(vectA.x, vectA.y) * Mathf.Rad2Deg);
                angle = ClampAngle(angle);
                m_DeltaAngle = angle - m_DragAngle;
                // Only clockwise steps under 180 degrees turn the wheel. A jump across the 0/360
                // seam, such as 359 to 1, gives -358 and is ignored.
                if (m_DeltaAngle > 0 && m_DeltaAngle < 180)
                    FortuneWheel.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, FortuneWheel.transform.localEulerAngles.z - m_DeltaAngle));
                m_DragAngle = angle;
            }
            if (Input.GetMouseButtonUp(0) && m_IsDraging && m_DragAngle != 0)
            {
                m_IsDraging = false;
                // The speed is the last frame's step, so a pointer held still before release gives
                // 0 and no spin.
                float speed = m_DeltaAngle;
                speed = speed > m_MaxRotatingAngle ? m_MaxRotatingAngle : speed;
                if (speed > m_MinRotatingAngle)
                {
                    DailyRewardManager.Instance.Close.GetComponent<Collider>().enabled = false;
                    DailyRewardManager.Instance.PlaySpinAnimation(false);
                    FortuneWheel.Rotate(speed);

                    DailyRewardManager.Instance.SendRoationWheelRequest();
                }
            }
        }

        /// <summary>
        /// Maps Atan2's (-180, 0) onto (180, 360), so -90 becomes 270 and angles run from 0 to 360.
        /// </summary>
        private float ClampAngle(float angle)
        {
            if (angle < 0)
                return 180 + (180 + angle);
            return angle;
        }

        private class Reward
        {
            public RewardTypes RewardType;
            public float DegreeMin = 0;
            public float DegreeMax = 0;

            public Reward(RewardTypes rewType, float minDegree, float maxDegree)
            {
                RewardType = rewType;
                DegreeMin = minDegree;
                DegreeMax = maxDegree;
            }
        }

        /// <summary>
        /// Eight 45-degree sectors, listed in RewardTypes order so that a type's number indexes its
        /// entry. RumA crosses 360.
        /// </summary>
        private Reward[] m_Rewards = new Reward[]
        {
            new Reward(RewardTypes.GoldA, 67.5f, 112.5f),
            new Reward(RewardTypes.GoldB, 247.5f, 292.5f),
            new Reward(RewardTypes.RumA, 337.5f, 382.5f),
            new Reward(RewardTypes.RumB, 157.5f, 202.5f),
            new Reward(RewardTypes.CrystalsA, 112.5f, 157.5f),
            new Reward(RewardTypes.CrystalsB, 292.5f, 337.5f),
            new Reward(RewardTypes.ItemA, 22.5f, 67.5f),
            new Reward(RewardTypes.ItemB, 202.5f, 247.5f)
        };


        private enum SegmentTypes
        {
            TopRight,
            BottomRight,
            BottomLeft,
            TopLeft,
            None
        }

        public void StopRotating(RewardTypes rewardType)
        {
            FortuneWheel.StopRotatig(GetRewardRndAngle(rewardType));
        }

        private float GetRewardRndAngle(RewardTypes rewardType)
        {
            var reward = m_Rewards[(int)rewardType];
            // Keeps 10 degrees off each sector edge and converts the sector degree into a wheel
            // angle. GoldA picks 77.5 to 102.5, where 90 yields 0; RumA's 360 yields -270, which
            // wraps to 90.
            var angle = 90 - (UnityEngine.Random.Range(reward.DegreeMin + 10, reward.DegreeMax - 10));

            if (angle < 0)
                angle += 360;

            return angle;
        }

        private static int[] m_RewardAmounts;

        public static void SetDailyRewardData(ISFSArray data)
        {
            // The array is sized by entry count but indexed by type number, so the data must hold
            // at least the highest type number used plus one entries. A repeated type overwrites
            // the earlier amount, and an unknown name makes Enum.Parse throw.
            m_RewardAmounts = new int[data.Count];

            foreach (SFSObject item in data)
            {
                var rewType = (RewardTypes)Enum.Parse(typeof(RewardTypes), item.GetUtfString("type"));
                var amount = item.GetInt("amount");
                m_RewardAmounts[(int)rewType] = amount;
            }
        }

        static DailyRewardAdditionalBonus[] m_AdditionalBonusAmount;
        public static void SetAdditionalDailyRewardData(ISFSArray data)
        {
            // Bonuses keep the order they arrive in, so an index is a position in the data, not a
            // type.
            m_AdditionalBonusAmount = new DailyRewardAdditionalBonus[data.Count];
            int index = 0;
            foreach (ISFSObject item in data)
            {
                var resourceData = (ResourceTypes)Enum.Parse(typeof(ResourceTypes), item.GetUtfString("type"));
                m_AdditionalBonusAmount[index] = new DailyRewardAdditionalBonus(item.GetInt("amount"), resourceData);
                index++;
            }
        }

        public static int GetRewardAmount(int index)
        {
            return m_RewardAmounts[index];
        }

        public static DailyRewardAdditionalBonus GetAdditionalAmount(int index)
        {
            // Out-of-range indexes give null instead of throwing, unlike GetRewardAmount.
            if (index >= 0 && index < m_AdditionalBonusAmount.Length)
                return m_AdditionalBonusAmount[index];
            return null;
        }

        public enum RewardTypes
        {
            GoldA,
            GoldB,
            RumA,
            RumB,
            CrystalsA,
            CrystalsB,
            ItemA,
            ItemB,
        }
    }

    public class DailyRewardAdditionalBonus
    {
        public int Amount;
        public ResourceTypes ResourceType;

        public DailyRewardAdditionalBonus(int amount, ResourceTypes resourceType)
        {
            Amount = amount;
            ResourceType = resourceType;
        }
    }
}
