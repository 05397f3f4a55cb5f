/*
 * Declares data-only story types for the main UI. MainUIStory carries a story field ID.
 * MainUIStoryEvent adds serialized conditions for triggering the story and a condition for
 * completing it. These types define no behavior; every member is a field set in the inspector.
 */
using System;
using UnityEngine;

public class MainUIStory : Story
{
    public int m_StoryFieldID;
}

public class MainUIStoryEvent : MainUIStory
{
    public enum EquipRequirement
    {
        eNone,
        eEquiped,
        eNotEquiped
    }

    [Serializable]
    public class TriggerConditons
    {
        public int PendingLevelFieldID;
        public int BattleStateFieldID;
        public int CanAchieveTaskFieldID;
        public int CompleteStorylFieldID;
        public int PetID;
        public int KnightID;
        public int KnightLevel;
        public int MinCoin;
        public bool InvertPetID;
        public EquipRequirement WeaponEquip;
        public EquipRequirement Gem1Equip;
        public PageItem UIPage;
        public StoryControlItem ControlActive;
    }

    [Serializable]
    public struct PageItem
    {
        public string name;
    }

    [Serializable]
    public class CompleteConditons
    {
        public int CompleteLevelFieldID;
    }

    public TriggerConditons triggerConditions;
    public CompleteConditons completeConditions;
}
