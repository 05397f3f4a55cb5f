namespace IxvaZo
{
    public static class TaskManage
    {
        /// <summary>
        /// Why a task's reward cannot be claimed, as the eCode of the error.
        /// </summary>
        public enum TaskCanNotReward
        {
            Achieved = ECode.EXCEED_LIMIT,
            CanNotAchieve = ECode.NO_QUALIFICATION,
        }
    }
}
