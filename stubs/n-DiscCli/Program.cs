// Stand-in for the cloud command-line client that the update tool (CCT_D) and the command library
// (n-DiscCli.exe) start as a process. It takes one JSON argument {"api": ..., ...}, answers from a
// local folder that stands in for the update server, prints the reply as one JSON object
// {"result": "succeed"|"fail", ...} on standard output and exits with 0 (succeed) or 1 (fail).
// The application-id registration check (check_appid) always answers unregistered. A missing
// server folder fails every request with ERROR_SERVER_FOLDER_NOT_FOUND.
// Server folder layout:
//   <app_type>\<data_type>\<version>\     files of one update; UpdateDetails_<language>.txt are its details
//   AbsData\<series>\<motor_type>\<motor_serial>\   files of get_content AbsData
//   <content_type>\<app_type>\           files uploaded by set_content
//   collect_agree_info.json              the last request of set_collect_agree_info
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace NDiscCli
{
    internal static class Program
    {
        private const string DetailsPrefix = "UpdateDetails_";

        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        private static string server;

        private static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            var reply = new Dictionary<string, string>();
            bool succeed = false;
            try
            {
                server = Environment.GetEnvironmentVariable("NDISC_SERVER_FOLDER");
                if (string.IsNullOrEmpty(server))
                {
                    server = ConfigurationManager.AppSettings["ServerFolder"] ?? "";
                }
                server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, server);
                if (!Directory.Exists(server))
                {
                    Fail(reply, "ERROR_SERVER_FOLDER_NOT_FOUND");
                    reply["detail"] = server;
                }
                else
                {
                    var request = Json.Deserialize<Dictionary<string, string>>(args.Length > 0 ? args[0] : "");
                    succeed = Run(request, reply);
                }
            }
            catch (Exception ex)
            {
                reply["response_code"] = "ERROR_EXCEPTION";
                reply["detail"] = ex.Message;
            }
            reply["result"] = succeed ? "succeed" : "fail";
            Console.WriteLine(Json.Serialize(reply));
            return succeed ? 0 : 1;
        }

        private static bool Run(Dictionary<string, string> request, Dictionary<string, string> reply)
        {
            request.TryGetValue("api", out string api);
            switch (api)
            {
                case "check_appid":
                    return Fail(reply, "ERROR_COM_NO_ID");

                case "check_update_list":
                    string appFolder = Path.Combine(server, Get(request, "app_type"));
                    var versions = Directory.Exists(appFolder) ? Directory.GetDirectories(appFolder).SelectMany(Directory.GetDirectories).OrderBy(path => path, StringComparer.Ordinal).ToList() : new List<string>();
                    if (versions.Count == 0)
                    {
                        return Fail(reply, "ERROR_DB_NO_UPDATE_INFO");
                    }
                    reply["KeyID"] = string.Join("|", versions.Select(path => Get(request, "app_type") + ";" + Path.GetFileName(Path.GetDirectoryName(path)) + ";" + Path.GetFileName(path)));
                    reply["FirstUploadDateTime"] = string.Join("|", versions.Select(UploadDateTime));
                    return true;

                case "get_update_details":
                    string updateFolder = Path.Combine(new[] { server }.Concat(Get(request, "KeyID").Split(';')).ToArray());
                    if (!Directory.Exists(updateFolder))
                    {
                        return Fail(reply, "ERROR_DB_NO_UPDATE_INFO");
                    }
                    reply["DataVersion"] = Path.GetFileName(updateFolder);
                    reply["FirstUploadDateTime"] = UploadDateTime(updateFolder);
                    foreach (string details in Directory.GetFiles(updateFolder, DetailsPrefix + "*.txt"))
                    {
                        reply[Path.GetFileNameWithoutExtension(details)] = File.ReadAllText(details);
                    }
                    return true;

                case "get_content":
                    string contentFolder = Get(request, "content_type") == "AbsData"
                        ? Path.Combine(server, "AbsData", Get(request, "series"), Get(request, "motor_type"), Get(request, "motor_serial"))
                        : Path.Combine(server, Get(request, "content_app_type"), Get(request, "update_data_type"), Get(request, "content_version"));
                    var files = Directory.Exists(contentFolder) ? Directory.GetFiles(contentFolder).Where(path => !Path.GetFileName(path).StartsWith(DetailsPrefix)).ToList() : new List<string>();
                    if (files.Count == 0)
                    {
                        return Fail(reply, "ERROR_DB_NO_UPDATE_INFO");
                    }
                    Directory.CreateDirectory(Get(request, "folder_path"));
                    foreach (string file in files)
                    {
                        File.Copy(file, Path.Combine(Get(request, "folder_path"), Path.GetFileName(file)), true);
                    }
                    reply["file_name"] = string.Join("|", files.Select(Path.GetFileName));
                    reply["file_size"] = string.Join("|", files.Select(path => new FileInfo(path).Length.ToString()));
                    return true;

                case "set_content":
                    string uploadFolder = Path.Combine(server, Get(request, "content_type"), Get(request, "app_type"));
                    Directory.CreateDirectory(uploadFolder);
                    foreach (string file in Directory.GetFiles(Get(request, "folder_path")))
                    {
                        File.Copy(file, Path.Combine(uploadFolder, Path.GetFileName(file)), true);
                    }
                    return true;

                case "set_collect_agree_info":
                    File.WriteAllText(Path.Combine(server, "collect_agree_info.json"), Json.Serialize(request));
                    return true;

                default:
                    return Fail(reply, "ERROR_API_UNDEFINED");
            }
        }

        private static string Get(Dictionary<string, string> request, string key)
        {
            return request.TryGetValue(key, out string value) && value != null ? value : "";
        }

        private static string UploadDateTime(string folder)
        {
            return Directory.GetLastWriteTime(folder).ToString("yyyy/MM/dd HH:mm:ss");
        }

        private static bool Fail(Dictionary<string, string> reply, string code)
        {
            reply["response_code"] = code;
            return false;
        }
    }
}
