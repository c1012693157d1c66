namespace EplanDataPortalExtern.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading;
    using Xunit;

    public class ProgramTests
    {
        /// <summary>
        /// A fresh, not yet existing folder name under the temp path for each test instance.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        // Starts the portal's stand-in on a free port, with the token "t", and waits for it.
        static ProgramTests()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string[] args = { "--urls", url, "--token", "t", "--parts", "parts.csv", "--Logging:LogLevel:Default=None" };
            new Thread(() => Assembly.Load("Portal").EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
            // The trailing slash is needed because the client appends "parts/..." or "basket/..."
            // directly.
            Environment.SetEnvironmentVariable("DATAPORTAL_URL", url + "/");
            for (int i = 0; i < 100 && Run("/Methode", "-AddToBasket", "/Token", "-t", "/Parts", "-123456") != "OK 123456\n"; ++i)
                Thread.Sleep(100);
        }

        // Runs the program's Main with a user's arguments and returns what it prints.
        private static string Run(params string[] args)
        {
            // A fixed "\n" keeps the expected strings independent of the platform's line ending.
            StringWriter output = new StringWriter() { NewLine = "\n" };
            Console.SetOut(output);
            Assembly.Load("EplanDataPortalExtern").EntryPoint.Invoke(null, new object[] { args });
            return output.ToString();
        }

        // /SavePath creates the new folder.
        [Fact]
        public void GetCSVSavesThePartsRow()
        {
            Assert.Equal("OK 123456\n", Run("/Methode", "-GetCSV", "/Token", "-t", "/Parts", "-123456", "/SavePath", "-" + folder));
            // The part's row follows the header line, hence the leading "\n".
            Assert.Contains("\n123456;Acme;", File.ReadAllText(Path.Combine(folder, "123456.csv")));
        }

        [Fact]
        public void GetDXFSavesTheDrawing()
        {
            Assert.Equal("OK 123456\n", Run("/Methode", "-GetDXF", "/Token", "-t", "/Parts", "-123456", "/SavePath", "-" + folder));
            // A line to the corner 6 x 45.
            Assert.Contains("\n11\n6\n21\n45\n", File.ReadAllText(Path.Combine(folder, "123456.dxf")));
        }

        [Fact]
        public void AddToBasketAddsAPart()
        {
            Assert.Equal("OK 789012\n", Run("/Methode", "-AddToBasket", "/Token", "-t", "/Parts", "-789012"));
        }

        [Fact]
        public void RemoveFromBasketRemovesAnAddedPartOnce()
        {
            Run("/Methode", "-AddToBasket", "/Token", "-t", "/Parts", "-AB-34567-X");
            // The second removal fails because the first already emptied that entry. A failure
            // prints "Error" with the part directly after it, with no space, unlike "OK ".
            Assert.Equal("OK AB-34567-X\nErrorAB-34567-X\n", Run("/Methode", "-RemoveFromBasket", "/Token", "-t", "/Parts", "-AB-34567-X;AB-34567-X"));
        }

        [Fact]
        public void PartsDropEmptyEntriesAndThoseWithoutFourDigits()
        {
            // The empty entry and "12" print no line at all, not even an Error.
            Assert.Equal("OK AB-34567-X\n", Run("/Methode", "-AddToBasket", "/Token", "-t", "/Parts", "-AB-34567-X;;12"));
        }

        [Theory]
        [InlineData("/Methode", "-AddToBasket", "/Parts", "-123456")]
        [InlineData("/Methode", "-AddToBasket", "/Token", "-t", "/Parts", "-12")]
        public void NothingRunsWithoutTokenOrValidPart(params string[] args)
        {
            // Without a token, or with no valid part, nothing is printed.
            Assert.Empty(Run(args));
        }

        [Theory]
        [InlineData("-t", "Error999999\nOK 123456\n")]
        [InlineData("-wrong", "Error999999\nError123456\n")]
        public void AFailedPartPrintsErrorAndTheNextStillRuns(string token, string expected)
        {
            // With "t" only 999999 fails; with a wrong token both fail. Either way the first
            // failure does not stop the second part.
            Assert.Equal(expected, Run("/Methode", "-AddToBasket", "/Token", token, "/Parts", "-999999;123456"));
        }
    }
}
