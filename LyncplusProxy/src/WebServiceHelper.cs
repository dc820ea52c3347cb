/*
 * Calls a SOAP method chosen by name at run time. On the first request for a URL, GetProxyType
 * downloads url + "?WSDL" and turns it into client code with ServiceDescriptionImporter. It
 * compiles that code in memory and keeps the first SoapHttpClientProtocol subclass in a static
 * dictionary shared by all instances. InvokeWebService then builds a new proxy object for each
 * call, points it at the URL and invokes the named method by reflection. Every lookup goes through
 * one lock, so a slow download or compile for one URL also holds up calls for other URLs.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using Microsoft.CSharp;

namespace LyncplusProxy
{
    /// <summary>
    /// 按方法名调用 Web 服务：代理类由服务的 WSDL 动态生成并编译（每个地址一次）
    /// </summary>
    public class WebServiceHelper
    {
        /// <summary>
        /// Keyed by the exact URL text, so spellings that differ only in case compile separately. A
        /// URL whose download or compile throws is not stored, and it is tried again on the next
        /// call.
        /// </summary>
        private static readonly Dictionary<string, Type> s_proxies = new Dictionary<string, Type>();

        public object InvokeWebService(string url, string methodName, params object[] args)
        {
            SoapHttpClientProtocol proxy = (SoapHttpClientProtocol)Activator.CreateInstance(GetProxyType(url));
            proxy.Url = url;
            // A name the proxy lacks gives null here, so Invoke throws NullReferenceException.
            // Errors from the call itself arrive wrapped in TargetInvocationException.
            MethodInfo method = proxy.GetType().GetMethod(methodName);
            return method.Invoke(proxy, args);
        }

        /// <summary>
        /// 调用无参数的方法，用于检测服务是否连通
        /// </summary>
        public object InvokeWebServiceIsConnection(string url, string methodName)
        {
            return InvokeWebService(url, methodName);
        }

        private static Type GetProxyType(string url)
        {
            lock (s_proxies)
            {
                Type type;
                if (s_proxies.TryGetValue(url, out type))
                    return type;
                ServiceDescription description;
                using (WebClient wc = new WebClient())
                using (Stream stream = wc.OpenRead(url + "?WSDL"))
                    description = ServiceDescription.Read(stream);
                ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
                importer.ProtocolName = "Soap";
                importer.Style = ServiceDescriptionImportStyle.Client;
                importer.AddServiceDescription(description, null, null);
                CodeNamespace ns = new CodeNamespace("LyncplusProxy.DynamicWebService");
                CodeCompileUnit unit = new CodeCompileUnit();
                unit.Namespaces.Add(ns);
                importer.Import(ns, unit);
                CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", "System.Xml.dll", "System.Web.Services.dll", "System.Data.dll" });
                parameters.GenerateInMemory = true;
                CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromDom(parameters, unit);
                if (results.Errors.HasErrors)
                    throw new InvalidOperationException("WSDL proxy for " + url + ": " + results.Errors[0].ErrorText);
                foreach (Type t in results.CompiledAssembly.GetTypes())
                {
                    if (typeof(SoapHttpClientProtocol).IsAssignableFrom(t))
                    {
                        s_proxies[url] = t;
                        return t;
                    }
                }
                throw new InvalidOperationException("no SOAP binding in " + url + "?WSDL");
            }
        }
    }
}
