/*
 * Holds two values of possibly different types in public, writable fields a and b, set together by
 * the constructor.
 */
namespace CBrlPrinter
{
  // 二つの値の組
  public class Pair<A, B>
  {
    public A a;
    public B b;

    public Pair(A a, B b)
    {
      this.a = a;
      this.b = b;
    }
  }
}
