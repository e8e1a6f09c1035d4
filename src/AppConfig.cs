/// <summary>
/// Constants shared by the UI scripts.
/// </summary>
public static class AppConfig
{
  /// <summary>
  /// Shader properties that take a texture's alpha as a separate texture, in the order they are
  /// looked for.
  /// </summary>
  public static readonly string[] propAlphaTextureInShader = { "_AlphaTex", "_Alpha" };
}
