/// <summary>
/// Abstract contract in which subclasses supply a ViewPoint, visibility and busy checks, activation
/// and a Strategy context.
/// </summary>
abstract class ValueSource
{
  /// <summary>
  /// Set once by the constructor and readonly afterwards.
  /// </summary>
  internal readonly bool Enabled;

  internal abstract ViewPoint Primary();

  internal abstract bool IsVisible();

  internal abstract void SetActive(bool value);

  internal abstract bool IsBusy();

  internal abstract Strategy Context();
  
  internal ValueSource(bool enabled)
  {
    this.Enabled = enabled;
  }
}
