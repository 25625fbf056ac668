/// <summary>
/// A scene SceneLoader loads additively only while SceneEnabled is set.
/// </summary>
[System.Serializable]
public class ConditionalScene {
	public string SceneName;
	public bool SceneEnabled;
}
