/*
 * Declares the numeric codes used by filters: whether a filter node is a group or a line, how a
 * group combines its children, which comparison a line applies, and the value type compared.
 */
namespace evtaNor
{
  public enum FilterOprtrs
  {
    foGroup = 1,
    foLine = 2
  }

  public enum FilterGroupOprtrs
  {
    fgoAnd = 1,
    fgoOr = 2
  }

  /// <summary>
  /// Codes fall in separate numeric bands (1–4, 101–104, 202–205), so any persisted value must keep
  /// these exact numbers.
  /// </summary>
  public enum FilterLineOprtrs
  {
    floEquals = 1,
    floDoesNotEqual = 2,
    floIsBlank = 3,
    floIsNotBlank = 4,
    floBeginsWith = 101,
    floEndsWith = 102,
    floContains = 103,
    floDoesNotContain = 104,
    floGreaterThan = 202,
    floGreaterThanOrEqual = 203,
    floLessThan = 204,
    floLessThanOrEqual = 205
  }

  public enum FilterValueTypes
  {
    fvNone = 0,
    fvString = 100,
    fvNumeric = 200,
    fvDate = 300
  }

}
