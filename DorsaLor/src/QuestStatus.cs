public enum QuestStatus
{
	/// <summary>
	/// Suspend is -1, below the default 0, so an unset status reads Incomplete, not Suspend.
	/// </summary>
	Suspend = -1,
	Incomplete,
	Complete,
	RewardTaken,
	// Other spellings: the server sends the status by number.
	InProgress = Incomplete,
	Pending = Incomplete,
	Completed = Complete
}
