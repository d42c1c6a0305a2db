/**
 Music

 All the available songs to play
*/


	
public enum Music {
	/// <summary>
	/// NoChange keeps the current song, while None stops the music.
	/// </summary>
	NoChange,
	Cover,
	House,
	Volcano,
	Crypt,
	Jungle,
	MiniGame,
	Epic,
	Credits,
	None
};
