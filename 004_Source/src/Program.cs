namespace KootaKun8
{
	class Program
	{
		static void Main(string[] args)
		{
		}
	}
}
