/*
 * Builds a sorted list of friends eligible for the player market, plus an optional NPC entry, and
 * walks it as a ring using a current index and a previous index. ReacquireUsers fetches friends,
 * keeps those whose XP meets the market's required level, sorts them by XP in descending order and
 * can reset the indices. The peek methods return a candidate index and user without moving,
 * skipping the user whose world is currently shown. Callers then pass that index to a commit
 * method to move. Peeking copes with a missing list, but committing and ResetIndices read the
 * list's Count and need ReacquireUsers to have run first.
 */
namespace RALREVAN.WB
{
    using Ralrevan.Gameserver.Worldbuilder.Proto;
    using static RALREVAN.ServerCommunication;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class PlayerMarketCycleManager : GameComponent
    {
        private static PlayerMarketCycleManager s_instance;
        /// <summary>
        /// The current and previous positions are not kept in range when the list changes; the peek
        /// methods clamp them before use.
        /// </summary>
        private int m_iCurrentIndex;
        private List<UserInfo> m_lst_pFriendsUserInfo;
        private int m_iPreviousIndex;

        public PlayerMarketCycleManager()
        {
            s_instance = this;
        }

        ~PlayerMarketCycleManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// True once ReacquireUsers has assigned the list, even if no user qualified.
        /// </summary>
        public bool AcquiredUsers()
        {
            return (this.m_lst_pFriendsUserInfo != null);
        }

        /// <summary>
        /// The old current index becomes the previous index, and a next index past the end wraps to
        /// 0. For example, with 5 users, committing 5 sets current to 0.
        /// </summary>
        public void CommitNextUser(int iNextIndex)
        {
            this.m_iPreviousIndex = this.m_iCurrentIndex;
            this.m_iCurrentIndex = iNextIndex;
            if (this.m_iCurrentIndex >= this.m_lst_pFriendsUserInfo.Count)
            {
                this.m_iCurrentIndex = 0;
            }
        }

        /// <summary>
        /// The previous index becomes one before the new current index and wraps from 0 to the last
        /// entry. For example, with 4 users, committing 0 sets previous to 3.
        /// </summary>
        public void CommitPreviousUser(int iPreviousIndex)
        {
            this.m_iCurrentIndex = iPreviousIndex;
            this.m_iPreviousIndex = this.m_iCurrentIndex - 1;
            if (this.m_iPreviousIndex < 0)
            {
                this.m_iPreviousIndex = this.m_lst_pFriendsUserInfo.Count - 1;
            }
        }

        public System.Collections.IEnumerator ReacquireUsers(bool bResetIndices)
        {
            UserInfoCache infoCache = UserInfoCache.Get;
            yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(infoCache.FetchFriends(false), string.Empty));
            // The threshold is the total XP needed to reach the market's required level, not the
            // level number itself.
            long experienceRequiredForLevel = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(PlayerMarketManager.Get.GetRequiredLevel(), "xp");
            List<UserInfo> friends = infoCache.Friends;
            List<UserInfo> eligibleFriends = new List<UserInfo>(friends.Count);
            if (this.ShouldIncludeNPC())
            {
                // The NPC is added before sorting, so its final place depends on its Xp, and it
                // goes after all friends if its Xp has no value.
                eligibleFriends.Add(infoCache.GetNPCUserInfo());
            }
            int index = 0;
            while (index < friends.Count)
            {
                UserInfo friend = friends[index];
                // Friends with no XP value, or with XP below the threshold, are left out.
                if (friend.Xp.HasValue && ((friend.Xp.HasValue && (friend.Xp.Value >= experienceRequiredForLevel))))
                {
                    eligibleFriends.Add(friend);
                }
                index++;
            }
            this.m_lst_pFriendsUserInfo = eligibleFriends;
            // Highest XP comes first and entries without XP go last. List.Sort is not stable, so
            // entries with equal XP may change order.
            this.m_lst_pFriendsUserInfo.Sort(delegate (UserInfo x, UserInfo y) {
                if (!x.Xp.HasValue && !y.Xp.HasValue)
                {
                    return 0;
                }
                if (!x.Xp.HasValue)
                {
                    return 1;
                }
                if (!y.Xp.HasValue)
                {
                    return -1;
                }
                return y.Xp.Value.CompareTo(x.Xp.Value);
            });
            // Without a reset the old indices are kept, and the peek methods later clamp them to
            // the new list size.
            if (bResetIndices)
            {
                this.ResetIndices();
            }
        }

        public int PeekNextUser(out UserInfo pUser)
        {
            // Returns -1 with a null user when there is nothing to show.
            if ((this.m_lst_pFriendsUserInfo == null) || (this.m_lst_pFriendsUserInfo.Count == 0))
            {
                pUser = null;
                return -1;
            }
            UserId? userIDOfCurrentWorld = GameLogic.Get.UserIDOfCurrentWorld;
            int count = this.m_lst_pFriendsUserInfo.Count;
            // With a single entry, that user is returned unless it is the world being viewed: its
            // ID matches the current world's user ID, or its ID is empty while no world user ID is
            // set.
            if (count == 1)
            {
                pUser = this.m_lst_pFriendsUserInfo[0];
                if (((!pUser.Id.IsEmpty && userIDOfCurrentWorld.HasValue) && (pUser.Id == userIDOfCurrentWorld.Value._id))
                    || ((pUser.Id.IsEmpty && !userIDOfCurrentWorld.HasValue)))
                {
                    pUser = null;
                    return -1;
                }
                return 0;
            }
            // The clamp is written back. For example, with 3 users a stored index of 7 becomes 2.
            this.m_iCurrentIndex = Mathf.Clamp(this.m_iCurrentIndex, 0, count - 1);
            pUser = this.m_lst_pFriendsUserInfo[this.m_iCurrentIndex];
            if ((userIDOfCurrentWorld.HasValue && (pUser.Id == userIDOfCurrentWorld.Value._id))
                || ((!userIDOfCurrentWorld.HasValue && pUser.Id.IsEmpty)))
            {
                // If the current user's world is the one shown, the peek moves one step forward,
                // wrapping to 0. For example, with 3 users and current 2 it returns 0. Only this
                // one step is taken, and it is not stored.
                int iCurrentIndex;
                iCurrentIndex = this.m_iCurrentIndex + 1;
                if (iCurrentIndex >= count)
                {
                    iCurrentIndex = 0;
                }
                pUser = this.m_lst_pFriendsUserInfo[iCurrentIndex];
                return iCurrentIndex;
            }
            return this.m_iCurrentIndex;
        }

        public int PeekPreviousUser(out UserInfo pUser)
        {
            if ((this.m_lst_pFriendsUserInfo == null) || (this.m_lst_pFriendsUserInfo.Count == 0))
            {
                pUser = null;
                return -1;
            }
            UserId? userIDOfCurrentWorld = GameLogic.Get.UserIDOfCurrentWorld;
            int count = this.m_lst_pFriendsUserInfo.Count;
            if (count == 1)
            {
                pUser = this.m_lst_pFriendsUserInfo[0];
                if (((!pUser.Id.IsEmpty && userIDOfCurrentWorld.HasValue) && (pUser.Id == userIDOfCurrentWorld.Value._id))
                    || ((pUser.Id.IsEmpty && !userIDOfCurrentWorld.HasValue)))
                {
                    pUser = null;
                    return -1;
                }
                return 0;
            }
            this.m_iCurrentIndex = Mathf.Clamp(this.m_iCurrentIndex, 0, count - 1);
            // The previous index is clamped too, in case the list has shrunk since it was set.
            this.m_iPreviousIndex = Mathf.Clamp(this.m_iPreviousIndex, 0, count - 1);
            pUser = this.m_lst_pFriendsUserInfo[this.m_iPreviousIndex];
            if ((userIDOfCurrentWorld.HasValue && (pUser.Id == userIDOfCurrentWorld.Value._id))
                || ((!userIDOfCurrentWorld.HasValue && pUser.Id.IsEmpty)))
            {
                // Steps back once past the user whose world is shown, wrapping. For example, with
                // 3 users and previous 0 it returns 2.
                int iPreviousIndex;
                iPreviousIndex = this.m_iPreviousIndex - 1;
                if (iPreviousIndex < 0)
                {
                    iPreviousIndex = count - 1;
                }
                pUser = this.m_lst_pFriendsUserInfo[iPreviousIndex];
                return iPreviousIndex;
            }
            return this.m_iPreviousIndex;
        }

        public void ResetIndices()
        {
            int iAgentLevel = LevelManager.Get.GetLevel("xp", false);
            // In the descending list, the last entry whose XP exceeds the player's xp level is the
            // one with the lowest XP still above that level. For example, with XP 900, 500, 120
            // and 40 and a level of 100, current becomes 2 and previous becomes 1. If no entry
            // qualifies, current becomes -1, previous wraps to the last entry, and a later peek
            // clamps current to 0.
            this.m_iCurrentIndex = this.m_lst_pFriendsUserInfo.FindLastIndex((UserInfo x) => x.Xp.Value > iAgentLevel);
            this.m_iPreviousIndex = this.m_iCurrentIndex - 1;
            if (this.m_iPreviousIndex < 0)
            {
                this.m_iPreviousIndex = this.m_lst_pFriendsUserInfo.Count - 1;
            }
        }

        /// <summary>
        /// Overridable hook; the base version always includes the NPC.
        /// </summary>
        protected virtual bool ShouldIncludeNPC()
        {
            return true;
        }

        public static PlayerMarketCycleManager Get
        {
            get
            {
                return s_instance;
            }
        }
    }
}
