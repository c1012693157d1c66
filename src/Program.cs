/*
 * Command-line tool that reads switch/value argument pairs, gathers part identifiers, and runs one
 * DataPortalAPI operation on each part, printing one status line per part. Each switch such as
 * /Token must be followed by its value written with a leading '-', which is stripped off. The
 * program exits without output if the method, the token or any valid part is missing. The method
 * name then selects CSV or DXF download into the save folder, or adding to or removing from the
 * basket.
 */
namespace EplanDataPortalExtern
{
    using EplanDataPortalAPI;

    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    internal class Program
    {
        private static void Main(string[] args)
        {
            // The security protocol is taken from a default API instance so it is set before the
            // token-based instance makes any request.
            System.Net.ServicePointManager.SecurityProtocol = new DataPortalAPI().SecurityProtocol;
            //Variablendefintion
            string methode = string.Empty;
            string token = string.Empty;
            // Default folder, kept when no /SavePath pair is given; only the download methods use
            // it.
            string savePath = @"C:\Temp\";

            List<string> Parts = new List<string>();

            //Erkennen der einzelnen Parameter
            for (int i = 0; i < args.Length; i += 2)
            {
                //Token
                if (args[i].IndexOf("/Token") > -1 && args.Length > i + 1 && args[i + 1].Length > 1 && args[i + 1][0] == '-')
                {
                    // The length check above ensures something remains after dropping the '-',
                    // e.g. "-abc" gives "abc".
                    token = args[i + 1].Substring(1);
                }
                //Parts
                else if (args[i].IndexOf("/Parts") > -1 && args.Length > i + 1 && args[i + 1].Length > 1 && args[i + 1][0] == '-')
                {
                    // Splitting drops empty entries, so "-1234;;AB;56789" yields "1234", "AB" and
                    // "56789".
                    string[] Part = args[i + 1].Substring(1).Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        for (int j = 0; j < Part.Length; ++j)
                        {
                            // An entry is kept if it contains four or more consecutive digits
                            // anywhere, so "AB" is dropped while "X12345Y" is kept.
                            if (Regex.Match(Part[j], "([0-9]{4,})").Success)
                                Parts.Add(Part[j]);
                        }
                    }
                    catch
                    {
                        return;
                    }
                }
                //SavePath
                else if (args[i].IndexOf("/SavePath") > -1 && args.Length > i + 1 && args[i + 1].Length > 1 && args[i + 1][0] == '-')
                {
                    // A later /SavePath pair overrides an earlier one, and each is created if
                    // missing.
                    savePath = args[i + 1].Substring(1);

                    //falls kein Speicherort vorhanden, anlegen
                    if (!System.IO.Directory.Exists(savePath))
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(savePath);
                        }
                        catch
                        {
                            // If the folder cannot be created, the program ends with no output.
                            return;
                        }
                    }
                }
                //Methode
                else if (args[i].IndexOf("/Methode") > -1 && args.Length > i + 1 && args[i + 1].Length > 1 && args[i + 1][0] == '-')
                {
                    methode = args[i + 1].Substring(1);
                }
            }

            // The save path is not checked here because it always has at least the default value.
            if (String.IsNullOrEmpty(methode) || String.IsNullOrEmpty(token) || Parts.Count == 0)
                return;

            //API initialisieren
            DataPortalAPI api = new DataPortalAPI(token);

            //GetCSV
            if (methode == "GetCSV")
            {
                foreach (String item in Parts)
                {
                    if (api.GetPartAsCSV(item, savePath))
                        Console.WriteLine("OK " + item);
                    else
                        Console.WriteLine("Error" + item);
                }
            }
            //GetDxf
            else if (methode == "GetDXF")
            {
                foreach (String item in Parts)
                {
                    if (api.GetPartAsDXF(item, savePath))
                        Console.WriteLine("OK " + item);
                    else
                        Console.WriteLine("Error" + item);
                }
            }
            //RemoveFromBasket
            else if (methode == "RemoveFromBasket")
            {
                foreach (String item in Parts)
                {
                    if (api.DeletePartFromBasket(item))
                        Console.WriteLine("OK " + item);
                    else
                        Console.WriteLine("Error" + item);
                }
            }
            //AddToBasket
            else if (methode == "AddToBasket")
            {
                foreach (String item in Parts)
                {
                    if (api.AddPartToBasket(item))
                        Console.WriteLine("OK " + item);
                    else
                        Console.WriteLine("Error" + item);
                }
            }
        }
    }
}
