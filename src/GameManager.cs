using UnityEngine;

/// <summary>
/// Runs the match. The menu hands it the players' choices through these fields before it loads the level.
/// </summary>
public class GameManager : MonoBehaviour {

    public static int _roundsToWin;

    public static Mesh _player1_Mesh;
    public static Material _player1_Material;
    public static Mesh _player2_Mesh;
    public static Material _player2_Material;

    public static bool _isFirstTime; //the match starts fresh from the menu
}
