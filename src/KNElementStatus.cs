/**
 KNElementStatus
 
 The state of a knight and a apple
*/
public enum KNElementStatus {
	/// <summary>
	/// Where a knight or apple is relative to the channel.
	/// </summary>
	BeforeStart,
	OnChannel,
	AfterEnd
};
