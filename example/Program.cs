// Does the phone's part and no more: it starts the app on the phone stand-in at its start page,
// prints the screen after every action and reads the user's actions from stdin, one a line:
// tap TEXT, select N, type TEXT, back, quit (README.md).
using System;
using PhoneStandIn;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new PhoneHost(Console.In, Console.Out);
            phone.Start(() => new MPAtool2.App(), "/Views/MainPage.xaml");
            phone.Run();
        }
    }
}
