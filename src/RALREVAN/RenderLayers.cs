/*
 * Lists render layer names as string constants, which are compiled into each caller as literals.
 */
namespace RALREVAN
{
  public class RenderLayers
  {
    public const string Default = "Default";
    public const string Blurrable = "Blurrable";
    public const string AboveBlur = "AboveBlur";
    public const string AlwaysOnTop = "AlwaysOnTop";
  }
}
