/*
 * Makes a self-signed certificate in the LocalMachine\My store with PowerShell and exports it to a
 * file. Create(dnsName, path) runs New-SelfSignedCertificate, reads the thumbprint and subject
 * from its first result, then runs Export-Certificate on that thumbprint and reads the file
 * details from the first output item. Create(path) uses the host name as the DNS name and
 * delegates. Both log enter, parameters and exit through LoggerProxy, and they log and rethrow any
 * exception.
 */
using System;
using System.Management.Automation;
using System.Collections.ObjectModel;
using Draviria.Storage;

namespace Draviria.Storage.SslCertificate
{
  public class SelfSignedSslCertificate
  {
    /// <summary>
    /// Script parameters are bound by position: the thumbprint first, then the file path, matching
    /// the AddArgument order below.
    /// </summary>
    private const string Export_Certificate = "param($thumbPrint, $filePath) Export-Certificate -Cert \"Cert:\\LocalMachine\\My\\$thumbPrint\" -FilePath $filePath";
    private Int64 length;
    private string thumbPrint = string.Empty;
    private string subject = string.Empty;
    private string mode = string.Empty;
    private string lastWritetime = string.Empty;
    private string filePath = string.Empty;
    private string name = string.Empty;

    public SelfSignedSslCertificate(string subject, string thumbPrint, string mode, string lastWritetime, string name, string filePath, Int64 length)
    {
      this.subject = subject;
      this.thumbPrint = thumbPrint;
      this.mode = mode;
      this.lastWritetime = lastWritetime;
      this.name = name;
      this.filePath = filePath;
      this.length = length;
    }

    /// <summary>
    /// Private, so instances come only from Create or the full constructor.
    /// </summary>
    SelfSignedSslCertificate()
    {
    }

    public string Subject
    {
      get { return subject; }
    }

    public string ThumbPrint
    {
      get { return thumbPrint; }
    }

    public string Mode
    {
      get { return mode; }
    }

    public string LastWritetime
    {
      get { return lastWritetime; }
    }

    public string Name
    {
      get { return name; }
    }

    public string FilePath
    {
      get { return filePath; }
    }

    public Int64 Length
    {
      get { return length; }
    }

    public static SelfSignedSslCertificate Create(string dnsName, string certificateFilePath)
    {
      LoggerProxy.Instance.WriteEnter();
      LoggerProxy.Instance.WriteParam("dnsName", dnsName);
      LoggerProxy.Instance.WriteParam("certificateFilePath", certificateFilePath);

      string thumbPrint = string.Empty, subject = string.Empty;
      string mode = string.Empty, lastWritetime = string.Empty, name = string.Empty;
      Int64 length = 0;

      SelfSignedSslCertificate retVal = null;

      try
      {
        // Create self-sign certificate.
        PowerShell powerShell = PowerShell.Create(RunspaceMode.NewRunspace);
        // Creates the certificate in the machine store, which usually needs administrator rights.
        powerShell.AddCommand("New-SelfSignedCertificate");
        powerShell.AddParameter("DnsName", dnsName);
        powerShell.AddParameter("CertStoreLocation", "cert:\\LocalMachine\\My");

        Collection<PSObject> PSOutput = powerShell.Invoke();

        // Only the first output object is read; the others are ignored.
        foreach (PSObject outputItem in PSOutput)
        {
          //Get certificate thumbprint.
          thumbPrint = outputItem.Members["Thumbprint"].Value.ToString();
          subject = outputItem.Members["Subject"].Value.ToString();

          break;
        }

        // Dispose
        powerShell.Dispose();

        // Create another PowerShell instance for exporting the certificate.
        powerShell = PowerShell.Create();
        // A second pipeline is needed because the first was disposed; the script text selects the
        // certificate by thumbprint.
        powerShell.AddScript(Export_Certificate);
        powerShell.AddArgument(thumbPrint);
        powerShell.AddArgument(certificateFilePath);
        PSOutput = powerShell.Invoke();

        foreach (PSObject outputItem in PSOutput)
        {
          // Process the output - get the exported file details.
          mode = outputItem.Members["Mode"].Value.ToString();
          lastWritetime = outputItem.Members["LastWritetime"].Value.ToString();
          // An unboxing cast: Length must be a boxed Int64, or this throws InvalidCastException.
          length = (Int64)outputItem.Members["Length"].Value;
          name = outputItem.Members["Name"].Value.ToString();
          break;
        }

        // No export output means no file details, so a HiException is thrown instead of returning
        // a half-filled object.
        if (PSOutput.Count > 0)
        {
          retVal = new SelfSignedSslCertificate(subject, thumbPrint, mode, lastWritetime, name, certificateFilePath, length);
        }
        else
        {
          throw new HiException();
        }

        // Dispose
        powerShell.Dispose();
        powerShell = null;
      }
      catch (Exception ex)
      {
        LoggerProxy.Instance.WriteException(ex);
        // The same exception object goes back to the caller after it is logged.
        throw ex;
      }
      finally
      {
        // Runs on both success and failure, so each WriteEnter has a matching WriteExit.
        LoggerProxy.Instance.WriteExit();
      }

      return retVal;
    }

    public static SelfSignedSslCertificate Create(string certificateFilePath)
    {
      LoggerProxy.Instance.WriteEnter();
      LoggerProxy.Instance.WriteParam("certificateFilePath", certificateFilePath);

      SelfSignedSslCertificate retVal = null;
      try
      {
        // For example, a host named "srv01" gives a certificate whose DNS name is "srv01".
        string machineName = System.Net.Dns.GetHostName();
        retVal = SelfSignedSslCertificate.Create(machineName, certificateFilePath);
      }
      catch (Exception ex)
      {
        LoggerProxy.Instance.WriteException(ex);
        throw ex;
      }
      finally
      {
        LoggerProxy.Instance.WriteExit();
      }

      return retVal;
    }

    public override string ToString()
    {
      // Lists all seven properties in a bracketed key=value form for logs.
      return string.Format("Subject=[{0}], ThumbPrint=[{1}], Mode=[{2}], LastWritetime=[{3}], Name=[{4}], FilePath=[{5}], Length=[{6}]"
        , this.Subject
        , this.ThumbPrint
        , this.Mode
        , this.LastWritetime
        , this.Name
        , this.FilePath
        , this.Length);
    }
  }
}
