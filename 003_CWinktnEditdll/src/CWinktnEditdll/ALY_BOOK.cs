/*
 * Holds one internal integer constant, ORG, set to zero.
 */
namespace CWinktnEditdll {
  internal static class ALY_BOOK {
    internal const int ORG = 0;
  }
}
