namespace CBrlPrinter
{
  // 二つの値の組
  public class f<A, B>
  {
    public A a;
    public B b;

    public f(A a, B b)
    {
      this.a = a;
      this.b = b;
    }
  }
}
