// Stand-in for the QLY data-exchange web service, not the service itself: it answers the six SOAP
// operations that qlyClients calls (upload, heartBeatMon, orderSync, updateOrderState,
// hotelCodePush, initSwapData) on http://127.0.0.1:PORT/swap/MelrevioService, keeps its state in
// memory and prints each call. Bookings come from a results XML file whose objs carry the fileds
// orderNo and hotelCode.
// Usage: mono qlyServiceStub.exe bookings.xml [port]   (port 8090 by default)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace qlyServiceStub
{
    public static class Program
    {
        //phone -> hotel code
        private static readonly Dictionary<string, string> Hotels = new Dictionary<string, string>();
        private static readonly List<XElement> Undelivered = new List<XElement>();

        public static void Main(string[] args)
        {
            Undelivered.AddRange(XElement.Load(args[0]).Descendants("obj"));
            string prefix = "http://127.0.0.1:" + (args.Length > 1 ? args[1] : "8090") + "/swap/MelrevioService/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("qlyServiceStub on " + prefix + ", " + Undelivered.Count + " bookings");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    XElement request;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        request = XElement.Parse(reader.ReadToEnd()).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
                    }
                    string operation = request.Name.LocalName;
                    string arg0 = Arg(request, "arg0"), arg1 = Arg(request, "arg1");
                    string answer = Answer(operation, arg0, arg1);
                    Console.WriteLine("{0}({1}, {2}) -> {3}", operation, arg0, arg1, answer);
                    XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
                    XNamespace swap = "http://service.swap.example/";
                    XElement envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "S", soap),
                        new XElement(soap + "Body", new XElement(swap + (operation + "Response"), new XAttribute(XNamespace.Xmlns + "ns2", swap),
                            new XElement("return", answer))));
                    byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static string Answer(string operation, string arg0, string arg1)
        {
            switch (operation)
            {
                case "hotelCodePush":
                    string code;
                    return Hotels.TryGetValue(arg0 ?? "", out code) ? code : "1";
                case "upload":
                    return Upload(arg0);
                case "orderSync":
                    return Results("0", "操作成功", Undelivered.Where(booking => Filed(booking, "hotelCode") == arg0));
                case "updateOrderState":
                    string[] orderNos = (arg1 ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (orderNos.Length == 0)
                    {
                        return "2";
                    }
                    Undelivered.RemoveAll(booking => Filed(booking, "hotelCode") == arg0 && orderNos.Contains(Filed(booking, "orderNo")));
                    return Undelivered.Any(booking => Filed(booking, "hotelCode") == arg0) ? "1" : "0";
                default:
                    //heartBeatMon, initSwapData
                    return "0";
            }
        }

        private static string Upload(string xml)
        {
            XElement document;
            try
            {
                document = XElement.Parse(xml);
            }
            catch (Exception ex)
            {
                return Results("1", ex.Message, new XElement[0]);
            }
            string phone = (string)document.Element("phone");
            if (document.Name == "hotel" && !Hotels.ContainsKey(phone ?? ""))
            {
                Hotels[phone ?? ""] = "QLY" + (Hotels.Count + 1).ToString("D4");
            }
            XElement passTask = new XElement("obj", new XAttribute("name", "PassTask"), Filed("taskCode", "001"),
                Filed("taskName", "预订信息"), Filed("taskFlag", "0"));
            return Results("0", "操作成功", Undelivered.Count > 0 ? new[] { passTask } : new XElement[0]);
        }

        private static string Results(string result, string message, IEnumerable<XElement> objs)
        {
            return new XElement("results", new XElement("result", result), new XElement("resMessage", message),
                new XElement("updateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new XElement("resData", objs))
                .ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Filed(string title, string text)
        {
            return new XElement("filed", new XAttribute("title", title), text);
        }

        private static string Filed(XElement obj, string title)
        {
            return (string)obj.Elements("filed").FirstOrDefault(filed => (string)filed.Attribute("title") == title);
        }

        private static string Arg(XElement request, string name)
        {
            return (string)request.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }
    }
}
