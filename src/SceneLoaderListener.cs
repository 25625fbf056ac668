/// <summary>
/// Told by SceneLoader once its scenes are loaded.
/// </summary>
public interface SceneLoaderListener {
	void onScenesLoaded();
}
