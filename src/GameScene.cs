/// <summary>
/// Scene names, as loaded by GameHelper.ChangeScene.
/// </summary>
public enum GameScene
{
    LoginScene,
    HomeScene,
    WaitingRoom,
    TLMNScene,
    PhomScene,
    TaiXiuScene,
    XiToScene
}
