/*
 * Names the two audio groups, sound effects and music, as values.
 */
namespace Game
{
  public enum AudioGroupContext
  {
    SFX
    , Music
  }
}
