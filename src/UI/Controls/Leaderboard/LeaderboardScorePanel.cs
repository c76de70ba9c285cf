/*
 * Shows one leaderboard row: the rank, the nickname, the score, the portrait and a highlight for
 * the current player. Ranks 1 to 3 show a medal image instead of the rank text. The SetData
 * overload that takes a User reads the portrait id and nickname from the user's profile, then
 * forwards to the string overload, which does all the display work. Awake hides the three medals
 * first, so only a medal that SetData turns on becomes visible.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;

using Scripts.Client.Common;

using com.shephertz.app42.paas.sdk.csharp.game;
using SellaRo.Assets.Scripts.Common;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard
{
    using System;
    using System.Text;

    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    public class LeaderboardScorePanel : MonoBehaviour
    {
        public TMP_Text Rank;

        public Text UserName;

        public TMP_Text UserScore;

        public Image UserPortrait;

        public Image Background;

        public Image MyScoreBackground;

        public bool IsMe { get; private set; }

        public Image Rank1st;

        public Image Rank2nd;

        public Image Rank3rd;

        public Image Portrait;

        /// <summary>
        /// Sets only the name and portrait, using the same portrait lookup as SetData. Rank, score
        /// and highlight are left as they are.
        /// </summary>
        public void SetUserInfo(string userNickname, int userPortraitId)
        {
            this.UserName.text = userNickname;
            this.Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>(
                "HeroesAndMonsters",
                UserPortraitCommon.GetUserPortraitName(userPortraitId, "Odin"));
        }

        private void Awake()
        {
            this.Rank1st.gameObject.SetActive(false);
            this.Rank2nd.gameObject.SetActive(false);
            this.Rank3rd.gameObject.SetActive(false);
        }

        public void SetData(Game.Score userScore, User user, int rank, bool isMe)
        {
            var portraitId = 0;
            // The portrait id is carried in the profile's mobile field. A null user, an empty
            // field or non-numeric text leaves it at 0, because TryParse writes 0 when it fails.
            if (user != null)
            {
                var mobileWithPortraitStr = user.GetProfile().GetMobile();
                if (!string.IsNullOrEmpty(mobileWithPortraitStr))
                {
                    int.TryParse(mobileWithPortraitStr, out portraitId);
                }
            }

            var nickname = string.Empty;
            if (user == null)
            {
                nickname = "Player";
            }
            else
            {
                nickname = user.GetProfile().GetFirstName();
                // The first name is stored as Base64-encoded UTF-8. If the text is not valid
                // Base64, FromBase64String throws and the raw first name is kept as the nickname.
                try
                {
                    nickname = Encoding.UTF8.GetString(Convert.FromBase64String(nickname));
                }
                catch (Exception e)
                {
                    // Nothing
                }
            }

            // This catches a null or empty first name as well as text that decodes to nothing.
            if (string.IsNullOrEmpty(nickname))
            {
                nickname = "Player";
            }

            // The rank is converted to a string here and parsed back to an int by the other
            // overload.
            this.SetData(userScore, nickname, portraitId, rank.ToString(), isMe);
        }
        
        public void SetData(Game.Score userScore, string userNickname, int userPortraitId, string rank, bool isMe)
        {
            this.IsMe = isMe;

            this.MyScoreBackground.gameObject.SetActive(isMe);

            // The rank must parse as an integer, or int.Parse throws. Ranks 1, 2 and 3 show their
            // medal and hide the rank text. Any other rank, such as 7, is written into the rank
            // text.
            switch (int.Parse(rank))
            {
                case 1:
                    this.Rank1st.gameObject.SetActive(true);
                    this.Rank.gameObject.SetActive(false);
                    break;
                case 2:
                    this.Rank2nd.gameObject.SetActive(true);
                    this.Rank.gameObject.SetActive(false);
                    break;
                case 3:
                    this.Rank3rd.gameObject.SetActive(true);
                    this.Rank.gameObject.SetActive(false);
                    break;
                default:
                    this.Rank.text = rank;
                    break;
            }

            this.UserName.text = userNickname;
            // The cast to int drops any fractional part, so 1234.9 would show as 1234.
            this.UserScore.text = ((int)userScore.GetValue()).ToString();
            this.Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>(
                "HeroesAndMonsters", 
                UserPortraitCommon.GetUserPortraitName(userPortraitId, "Odin"));
        }
    }
}
