// Stand-in for Windows PowerShell's System.Management.Automation (not here). It runs the two
// commands that SelfSignedSslCertificate gives it, doing their work for real:
// New-SelfSignedCertificate (certificate made with BouncyCastle, since Mono cannot make one, and
// added to the named store) and an Export-Certificate script (the certificate written to a file).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace System.Management.Automation
{
    /// <summary>
    /// Runs each queued command on its own and gives one PSObject per command, where real
    /// PowerShell chains the commands of one instance into a pipeline. A script is read only as a
    /// param block plus one command line of -Name value pairs, not as the PowerShell language.
    /// </summary>
    public sealed class PowerShell : IDisposable
    {
        private sealed class Command
        {
            public string Name;
            public string Script;
            public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            public readonly List<object> Arguments = new List<object>();
        }

        private readonly List<Command> commands = new List<Command>();

        private PowerShell()
        {
        }

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public static PowerShell Create(RunspaceMode runspace)
        {
            // The runspace mode is ignored here, where real PowerShell chooses between the current
            // runspace and a new one.
            return new PowerShell();
        }

        public PowerShell AddCommand(string cmdlet)
        {
            commands.Add(new Command { Name = cmdlet });
            return this;
        }

        public PowerShell AddScript(string script)
        {
            commands.Add(new Command { Script = script });
            return this;
        }

        public PowerShell AddParameter(string parameterName, object value)
        {
            Last().Parameters[parameterName] = value;
            return this;
        }

        public PowerShell AddArgument(object value)
        {
            Last().Arguments.Add(value);
            return this;
        }

        public Collection<PSObject> Invoke()
        {
            var output = new Collection<PSObject>();
            foreach (Command command in commands)
            {
                if (command.Script != null)
                {
                    RunScript(command);
                }
                output.Add(Run(command.Name, command.Parameters));
            }
            return output;
        }

        public void Dispose()
        {
            commands.Clear();
        }

        private Command Last()
        {
            if (commands.Count == 0)
            {
                throw new InvalidOperationException("No command has been added.");
            }
            return commands[commands.Count - 1];
        }

        /// <summary>
        /// Binds the arguments to the names of the script's param(...) block by position, then
        /// reads the one command line that follows: its name and its -Name value pairs.
        /// </summary>
        private static void RunScript(Command command)
        {
            var variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            string body = command.Script.Trim();
            Match param = Regex.Match(body, @"^param\s*\(([^)]*)\)", RegexOptions.IgnoreCase);
            if (param.Success)
            {
                string[] names = param.Groups[1].Value.Split(',').Select(n => n.Trim().TrimStart('$')).Where(n => n.Length > 0).ToArray();
                for (int i = 0; i < names.Length; i++)
                {
                    variables[names[i]] = i < command.Arguments.Count ? command.Arguments[i] : null;
                }
                body = body.Substring(param.Length);
            }

            List<string> tokens = Regex.Matches(body, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value).ToList();
            if (tokens.Count == 0)
            {
                throw new InvalidOperationException("The script holds no command.");
            }
            command.Name = tokens[0];
            for (int i = 1; i < tokens.Count; i++)
            {
                if (!tokens[i].StartsWith("-") || i + 1 >= tokens.Count)
                {
                    throw new InvalidOperationException("Cannot bind the script token " + tokens[i] + ".");
                }
                command.Parameters[tokens[i].Substring(1)] = Expand(tokens[++i], variables);
            }
        }

        private static object Expand(string token, Dictionary<string, object> variables)
        {
            if (token.StartsWith("\""))
            {
                return Regex.Replace(token.Trim('"'), @"\$(\w+)", m => Convert.ToString(Variable(variables, m.Groups[1].Value)));
            }
            return token.StartsWith("$") ? Variable(variables, token.Substring(1)) : token;
        }

        private static object Variable(Dictionary<string, object> variables, string name)
        {
            object value;
            if (!variables.TryGetValue(name, out value))
            {
                throw new InvalidOperationException("The variable $" + name + " is not set.");
            }
            return value;
        }

        private static PSObject Run(string name, Dictionary<string, object> parameters)
        {
            switch (name.ToLowerInvariant())
            {
                case "new-selfsignedcertificate":
                    return NewSelfSignedCertificate(parameters);
                case "export-certificate":
                    return ExportCertificate(parameters);
                default:
                    // Only these two cmdlets are known here, and any other name throws
                    // InvalidOperationException, where real PowerShell throws a
                    // CommandNotFoundException.
                    throw new InvalidOperationException("The term '" + name + "' is not recognized as the name of a cmdlet.");
            }
        }

        private static string Required(Dictionary<string, object> parameters, string name)
        {
            object value;
            if (!parameters.TryGetValue(name, out value) || value == null)
            {
                throw new ArgumentException("The parameter -" + name + " is required.");
            }
            var list = value as IEnumerable<string>;
            // A list value gives only its first entry here, so a DnsName list makes a certificate
            // for one name, where the real New-SelfSignedCertificate puts every name into the
            // subject alternative names.
            string text = list != null && !(value is string) ? list.FirstOrDefault() : Convert.ToString(value);
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentException("The parameter -" + name + " is empty.");
            }
            return text;
        }

        /// <summary>
        /// Opens the store of a cert: path such as cert:\LocalMachine\My; the rest of the path,
        /// if any, is the thumbprint.
        /// </summary>
        private static X509Store OpenStore(string certPath, out string thumbprint)
        {
            string[] parts = certPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3 || !parts[0].Equals("cert:", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Cannot find the certificate path " + certPath + ".");
            }
            var location = (StoreLocation)Enum.Parse(typeof(StoreLocation), parts[1], true);
            thumbprint = parts.Length > 3 ? parts[3] : null;
            var store = new X509Store(parts[2], location);
            store.Open(OpenFlags.ReadWrite);
            return store;
        }

        private static PSObject NewSelfSignedCertificate(Dictionary<string, object> parameters)
        {
            string dnsName = Required(parameters, "DnsName");
            string thumbprint;
            X509Store store = OpenStore(Required(parameters, "CertStoreLocation"), out thumbprint);

            var random = new SecureRandom();
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();

            var subject = new X509Name("CN=" + dnsName);
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(64, random).Add(BigInteger.One));
            generator.SetIssuerDN(subject);
            generator.SetSubjectDN(subject);
            generator.SetNotBefore(DateTime.UtcNow.AddMinutes(-5));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(pair.Public);
            generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.DnsName, dnsName)));
            generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.id_kp_clientAuth, KeyPurposeID.id_kp_serverAuth));
            Org.BouncyCastle.X509.X509Certificate made = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));

            // The certificate goes into the store with its private key, through a PKCS#12 copy.
            Pkcs12Store pkcs12 = new Pkcs12StoreBuilder().Build();
            pkcs12.SetKeyEntry(dnsName, new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(made) });
            X509Certificate2 certificate;
            using (var stream = new MemoryStream())
            {
                char[] password = "pkcs12".ToCharArray();
                pkcs12.Save(stream, password, random);
                certificate = new X509Certificate2(stream.ToArray(), new string(password), X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.MachineKeySet);
            }
            try
            {
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }

            // The result holds only Thumbprint and Subject, where the real cmdlet returns the
            // X509Certificate2 itself.
            var result = new PSObject();
            result.Members.Add("Thumbprint", certificate.Thumbprint);
            result.Members.Add("Subject", certificate.Subject);
            return result;
        }

        private static PSObject ExportCertificate(Dictionary<string, object> parameters)
        {
            string thumbprint;
            string certPath = Required(parameters, "Cert");
            string filePath = Required(parameters, "FilePath");
            X509Store store = OpenStore(certPath, out thumbprint);
            try
            {
                X509Certificate2 certificate = store.Certificates.Cast<X509Certificate2>()
                    .FirstOrDefault(c => string.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase));
                if (certificate == null)
                {
                    throw new ArgumentException("Cannot find the certificate " + certPath + ".");
                }
                File.WriteAllBytes(filePath, certificate.Export(X509ContentType.Cert));
            }
            finally
            {
                store.Close();
            }

            var file = new FileInfo(filePath);
            // The result copies four FileInfo values, where the real Export-Certificate returns
            // the FileInfo of the written file.
            var result = new PSObject();
            result.Members.Add("Mode", Mode(file.Attributes));
            result.Members.Add("LastWriteTime", file.LastWriteTime);
            result.Members.Add("Length", file.Length);
            result.Members.Add("Name", file.Name);
            return result;
        }

        private static string Mode(FileAttributes attributes)
        {
            var mode = new StringBuilder();
            mode.Append((attributes & FileAttributes.Directory) != 0 ? 'd' : '-');
            mode.Append((attributes & FileAttributes.Archive) != 0 ? 'a' : '-');
            mode.Append((attributes & FileAttributes.ReadOnly) != 0 ? 'r' : '-');
            mode.Append((attributes & FileAttributes.Hidden) != 0 ? 'h' : '-');
            mode.Append((attributes & FileAttributes.System) != 0 ? 's' : '-');
            mode.Append((attributes & FileAttributes.ReparsePoint) != 0 ? 'l' : '-');
            return mode.ToString();
        }
    }
}
