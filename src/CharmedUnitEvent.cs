using System.Linq;
using Parse;
using XmlExtension;

/// <summary>
/// Event launched when wizard charms a unit.
/// </summary>
public class CharmedUnitEvent
{
  /// <summary>
  /// This record holds no logic, and its properties stay null until assigned.
  /// </summary>
  public CharmedUnitEvent()
  {
  }

  public Unit Charmer { get; set; }

  public Unit Target { get; set; }

  /// <summary>
  /// Square from which the charmer is charming
  /// </summary>
  public MapSquare CharmerSquare { get; set; }

  /// <summary>
  /// Square of the charmed unit
  /// </summary>
  public MapSquare TargetSquare { get; set; }
}
