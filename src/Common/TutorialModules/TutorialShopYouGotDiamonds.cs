/*
 * When this one-screen tutorial step is finished, it opens the shop's next tutorial, logs a
 * 5-diamond gain from the tutorial source, and adds those diamonds to the user's inventory. The
 * inventory refresh event is raised after the change, so listeners read the new balance.
 */
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;
using AnalyticsEventHelper = SellaRo.Assets.Scripts.Common.AnalyticsEventHelper;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialShopYouGotDiamonds : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();

            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_GoToShop);

            //Analytics
            const int rewardDiamond = 5;
            AnalyticsEventHelper.CurrencyEvent(GlobalCommon.SourceAndSinks.Source_Tutorials, GlobalCommon.CurrencyType.Diamond, rewardDiamond);

            //give the reward to user
            global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.InventoryData.Diamond += rewardDiamond;
            global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
        }
    }
}
