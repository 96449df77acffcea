// Stand-in for the MKS source-control client si.exe and its server, which can't be had here. It
// does the work of the commands and flags that the MSBuild tasks pass, and no more, against a
// repository kept in one XML file in the folder that SI_STUB_REPOSITORY names (by default the
// temp folder's si-stub). There is no network: connect only records where it would have gone.
// With --xmlapi it answers in the XML shape that MksCommands parses; a mistake goes to standard
// error with exit code 1 and nothing on standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

static class Program
{
    static int Main(string[] args)
    {
        // Every run reloads and resaves this single XML file, so the repository persists between
        // separate invocations.
        var folder = Environment.GetEnvironmentVariable("SI_STUB_REPOSITORY") ?? Path.Combine(Path.GetTempPath(), "si-stub");
        var file = Path.Combine(folder, "repository.xml");
        try
        {
            // A missing file starts an empty repository.
            var repository = File.Exists(file) ? XElement.Load(file) : new XElement("repository");
            // Only arguments after the command that begin with "--" become options, split at the
            // first '=': "--a=b=c" gives a → "b=c", and a bare flag gives "". A repeated option
            // makes ToDictionary throw, which ends in exit code 1.
            var options = args.Skip(1).Where(a => a.StartsWith("--")).Select(a => a.Substring(2).Split('=', 2))
                              .ToDictionary(o => o[0], o => o.Length > 1 ? o[1] : "");
            // Operands are the arguments not starting with "-", so single-dash flags are dropped
            // entirely.
            var operands = args.Skip(1).Where(a => !a.StartsWith("-")).ToList();
            var output = Run(args.FirstOrDefault(), options, operands, repository);
            // The repository is saved only after Run returns. The work-item lambdas run while
            // Response builds its XElement, so a failure on any one operand discards the changes
            // made for earlier operands too.
            Directory.CreateDirectory(folder);
            repository.Save(file);
            // Output is written only on success, so a failing command prints nothing to standard
            // output.
            Console.Write(output);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("si: " + e.Message);
            return 1;
        }
    }

    static string Run(string command, Dictionary<string, string> options, List<string> operands, XElement repository)
    {
        switch (command)
        {
            case "connect":
                // Connect replaces any earlier connection, and a missing hostname, port or user
                // option throws KeyNotFoundException.
                repository.Element("connection")?.Remove();
                repository.Add(new XElement("connection", new XAttribute("host", options["hostname"]),
                    new XAttribute("port", options["port"]), new XAttribute("user", options["user"])));
                return $"Connected to {options["hostname"]}:{options["port"]} as {options["user"]}\n";
            case "disconnect":
                // Disconnect fails when no connection is recorded.
                var connection = Connection(repository);
                connection.Remove();
                return $"Disconnected from {connection.Attribute("host").Value}:{connection.Attribute("port").Value}\n";
            case "exit":
                // Unlike disconnect, exit succeeds even with no connection.
                repository.Element("connection")?.Remove();
                return "Client shut down\n";
            case "createcp":
                Connection(repository);
                var issue = options["issueId"];
                // The number is the count of packages already made for this issue, closed ones
                // included, plus one: the first for issue 42 is "42:1", the next "42:2".
                var id = $"{issue}:{repository.Elements("package").Count(p => p.Attribute("issue").Value == issue) + 1}";
                repository.Add(new XElement("package", new XAttribute("id", id), new XAttribute("issue", issue), new XAttribute("state", "open"),
                    new XAttribute("summary", options["summary"]), new XAttribute("description", options["description"])));
                return Response(command, new[] { WorkItem(id, $"Created new change package {id}", new XElement("Item", new XAttribute("id", id))) });
            case "co":
                // The package must exist, be open and have a connection.
                var package = OpenPackage(repository, options["changePackageId"]).Attribute("id").Value;
                return Response(command, operands.Select(f =>
                {
                    var member = Member(repository, f);
                    var holder = member.Attribute("lock")?.Value;
                    // A member locked by another package fails the whole command; relocking by the
                    // same package is allowed.
                    if (holder != null && holder != package)
                    {
                        throw new InvalidOperationException($"{f} is locked by change package {holder}");
                    }
                    member.SetAttributeValue("lock", package);
                    return WorkItem(f, $"Checked out revision {Latest(member).Attribute("number").Value}, locked by {package}");
                }));
            case "ci":
                package = OpenPackage(repository, options["changePackageId"]).Attribute("id").Value;
                return Response(command, operands.Select(f =>
                {
                    var member = Member(repository, f);
                    // Only the last part of the number is incremented: "1.1" becomes "1.2", and
                    // "1.9" becomes "1.10".
                    var number = Latest(member).Attribute("number").Value.Split('.');
                    number[^1] = (int.Parse(number[^1]) + 1).ToString();
                    var revision = string.Join(".", number);
                    // The new revision stores the file's current bytes on disk.
                    member.Add(Revision(revision, package, f));
                    return WorkItem(f, $"Checked in revision {revision}");
                }));
            case "add":
                package = OpenPackage(repository, options["changePackageId"]).Attribute("id").Value;
                return Response(command, operands.Select(f =>
                {
                    // Members are keyed by full path from the current folder, so "a.txt" and
                    // "./a.txt" name the same member.
                    var path = Path.GetFullPath(f);
                    if (repository.Elements("member").Any(m => m.Attribute("path").Value == path))
                    {
                        throw new InvalidOperationException($"{f} is already a member");
                    }
                    repository.Add(new XElement("member", new XAttribute("path", path), Revision("1.1", package, f)));
                    return WorkItem(f, "Added member at revision 1.1", new XElement("Item", new XAttribute("context", path)));
                }));
            case "closecp":
                // Operands here are package ids. Closing requires the package to be open, so a
                // second close of the same package fails.
                return Response(command, operands.Select(p =>
                {
                    OpenPackage(repository, p).SetAttributeValue("state", "closed");
                    var locked = repository.Elements("member").Where(m => m.Attribute("lock")?.Value == p).ToList();
                    locked.ForEach(m => m.SetAttributeValue("lock", null));
                    return WorkItem(p, $"Closed change package {p}, released {locked.Count} locks");
                }));
            case "resync":
                Connection(repository);
                // The trailing separator keeps a sibling folder such as "/w2" from matching
                // members under "/w". Resync answers in plain lines rather than XML, and it
                // answers with an empty string when no member lies below.
                var under = Path.GetFullPath(".").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return string.Concat(repository.Elements("member").Where(m => m.Attribute("path").Value.StartsWith(under)).Select(m =>
                {
                    var path = m.Attribute("path").Value;
                    var latest = Latest(m);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // The file is overwritten with the latest stored revision, so local edits are
                    // lost.
                    File.WriteAllBytes(path, Convert.FromBase64String(latest.Value));
                    return $"{path}: resynchronized to revision {latest.Attribute("number").Value}\n";
                }));
            default:
                // With no arguments at all, the command is null and lands here.
                throw new ArgumentException($"unknown command {command}");
        }
    }

    static XElement Connection(XElement repository) =>
        repository.Element("connection") ?? throw new InvalidOperationException("not connected to a server");

    static XElement OpenPackage(XElement repository, string id)
    {
        Connection(repository);
        var package = repository.Elements("package").SingleOrDefault(p => p.Attribute("id").Value == id)
                      ?? throw new InvalidOperationException($"change package {id} does not exist");
        if (package.Attribute("state").Value != "open")
        {
            throw new InvalidOperationException($"change package {id} is closed");
        }
        return package;
    }

    static XElement Member(XElement repository, string file)
    {
        var path = Path.GetFullPath(file);
        return repository.Elements("member").SingleOrDefault(m => m.Attribute("path").Value == path)
               ?? throw new InvalidOperationException($"{file} is not a member");
    }

    /// <summary>
    /// Revisions are only ever appended, so the last element is the newest.
    /// </summary>
    static XElement Latest(XElement member) => member.Elements("revision").Last();

    static XElement Revision(string number, string package, string file) =>
        new XElement("revision", new XAttribute("number", number), new XAttribute("package", package),
            Convert.ToBase64String(File.ReadAllBytes(file)));

    /// <summary>
    /// When resultant is null, the null child is ignored by XElement, so no Field element is
    /// written.
    /// </summary>
    static XElement WorkItem(string id, string message, XElement resultant = null) =>
        new XElement("WorkItem", new XAttribute("id", id), new XElement("Result", new XElement("Message", message),
            resultant == null ? null : new XElement("Field", new XAttribute("name", "resultant"), resultant)));

    /// <summary>
    /// The shape is Response[command]/WorkItems/WorkItem[id]/Result, which holds a Message and,
    /// when given, a Field named resultant.
    /// </summary>
    static string Response(string command, IEnumerable<XElement> workItems) =>
        new XElement("Response", new XAttribute("command", command), new XElement("WorkItems", workItems)) + "\n";
}
