/*
 * Holds one internal integer constant, RVOK, set to zero.
 */
namespace CWinktnEditdll {
  internal static class RV {
    internal const int RVOK = 0;
  }
}
