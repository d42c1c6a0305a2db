/**
 TimeOver

 Delegate functions call back that can be used when countdown is over.
*/

public delegate void TimeOver();
