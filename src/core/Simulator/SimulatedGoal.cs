using UnityEngine;

namespace SoltaVex.Simulator
{
    public static class SimulatedGoal
    {
        public static void Collect()
        {
            int seasonNumber = UserData.current.seasonIndex + 1;            
            int goalNumber = UserData.current.goal + 1;
            GoalTargetData goalData = GoalService.instance.GetClaimableGoalTargetData();

            if(goalData != null)
            {
                ReportBuilder.instance.AddEntry("CLAIMED GOAL " + ("S" + seasonNumber + "-G" + goalNumber));
                //adapted from GoalHUDOverlay.CollectGoal(item)
                GoalService.instance.CompleteGoal(goalData, true, new Vector2(0f, 0f));
                //adapted from GoalHUDOverlay.CreateRewardSequence(item)
                //Sim: ignoring anim stuff
                if(goalData.rewardCharacter != null && !UserData.current.IsCharacterUnlocked(goalData.rewardCharacter))
                {
                    UserData.current.AddCharacter(new Character(goalData.rewardCharacter), true);
                }
                else if(goalData.rewardCharacter != null)
                {
                    //adapted from GoalClaimedDialog: a character already unlocked is given as cards
                    UserData.current.cards.AddCards(goalData.rewardCharacter.upgradeCardData.cardType, DataManager.instance.coreConfigurationData.GetCardRewardForUnlockedCharacter(goalData.rewardCharacter), false);
                }
                else if(goalData.rewardCrate != null)
                {
                    //sim: i'm not going to bother trying to sim special conditions for goal crates (curHype >= winCondition)
                    //Sim: ignoring SoundManager stuff
                    SimulatedCrate.SimulateCrateOpened(goalData.rewardCrate, "completing goal S" + seasonNumber + "-G" + goalNumber);
                }
                else if(goalData.rewardCard != null && goalData.rewardAmount != null)
                {
                    //Sim: ignoring SoundManager & particle stuff
                    UserData.current.cards.AddCards(goalData.rewardCard.cardType, (int)goalData.rewardAmount.Evaluate(), false);
                } 
                else if (goalData.rewardCurrency != UserData.Currency.None && goalData.rewardAmount != null)
                {
                    //Sim: ignoring SoundManager stuff
                    if(goalData.rewardCurrency == UserData.Currency.Cash)
                    {
                        UserData.current.AddCurrency(UserData.Currency.Cash, goalData.rewardAmount.Evaluate(), false);
                    }
                    else if (goalData.rewardCurrency == UserData.Currency.HashCoins)
                    {
                        UserData.current.AddCurrency(UserData.Currency.HashCoins, goalData.rewardAmount.Evaluate(), false);
                    }
                    else if (goalData.rewardCurrency == UserData.Currency.Liquor)
                    {
                        UserData.current.AddCurrency(UserData.Currency.Liquor, goalData.rewardAmount.Evaluate(), false);
                    }
                }
                
                //adapted from GoalHUDOverlay.OnGoalFinished() and NarratorView.OnGoalFinished
                //Sim: ignoring narrator nonsense
                //Sim: ignoring goal tutorial nonsense
                if (UserData.current.goal >= SeasonService.instance.currentSeasonData.totalGoalsInSeason){
                    //adapted from AscensionController.DisplayNewAscend
                    //Do final reward for completing season
                    var list = SeasonService.instance.currentSeasonData.finaleBossData.rewardBars;
                    int maxReward = Simulator.instance.settings.maxBossReward;
                    int minReward = Simulator.instance.settings.minBossReward;
                    //bounds checks
                    if(maxReward > list.Count)
                    {
                        Debug.LogError("[SimulatedGoal] Max boss reward exceeds number of possible rewards for S" + seasonNumber);
                    } else if(minReward <= 0){
                        Debug.LogError("[SimulatedGoal] Min boss reward must be at least 1");
                    }
                    else {
                           FinaleBossData.RewardBar rewardObject = list[Random.Range(minReward-1,maxReward)];
                           SimulatedCrate.SimulateCrateOpened(rewardObject.rewardCrate, "season " + seasonNumber + " completion reward: " + rewardObject.rewardCrate.displayName);
                    }
                    //-- Do the rest of AscensionController.DisplayNewAscend()
                    //Sim: ignoring events/analytics
                    //Sim: ignoring crate sounds
                    
                    //adapted from AscensionController.Boss
                    //Sim: Ignoring SoundManager
                    //Sim: Not going to sim misc crates
                    //Sim: Ignoring a lot of stupid cutscene crap
                    
                    //from AscensionService (not past the last season: the game has no season to reset to)
                    bool outOfSeasons = UserData.current.seasonIndex + 1 >= System.Linq.Enumerable.Count(DataManager.instance.allSeasonDatas);
                    if(!outOfSeasons)
                    {
                        UserData.current.ResetOnAscension();
                    }
                    //Sim: Ignoring enable/disabling season stuff, the simulation can handle this.
                    
                    //Abort if out of seasons.
                    if(outOfSeasons)
                    {
                        ReportBuilder.instance.AddEntry("♪♫ GAME COMPLETED ♪♫");
                        Simulator.instance.CompletedGame();
                    }
                }
            }
        }
    }
}
