/// <summary>
/// Abstract contract in which subclasses supply two ViewPoints, ready and enabled checks,
/// activation, a Strategy context and a refresh.
/// </summary>
abstract class StateBase
{
  internal abstract ViewPoint Primary();

  internal abstract ViewPoint Secondary();

  internal abstract bool IsReady();

  internal abstract void SetActive(bool value);

  internal abstract bool IsEnabled();

  internal abstract Strategy Context();

  internal abstract void Refresh();

  protected StateBase()
  {
  }
}
