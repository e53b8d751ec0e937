/*
 * Collects host and runtime details for the Server view: OS architecture and description, system
 * directory, machine name, uptime, managed heap size, runtime description, OS version and
 * platform, available memory and processor load. Each value goes into ViewData under its own key.
 * Sampling the processor makes every request to Index wait about one second, and the
 * PerformanceCounter reads rely on Windows performance counters.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class ServerController: Controller {
        [HttpGet( "Server/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Server", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Server" )]
        public IActionResult Index() {
            // 通用参数
            ViewData["arch"] = global::System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString();
            
            ViewData["os_description"] = global::System.Runtime.InteropServices.RuntimeInformation.OSDescription;
            
            ViewData["sysdir"] = global::System.Environment.SystemDirectory;
            
            ViewData["computername"] = global::System.Environment.MachineName;
            
            // TickCount64 counts milliseconds since the system started, so this is machine uptime.
            // For example, 90061000 ms gives 1 day, 1 hour, 1 minute and 1 second.
            global::System.TimeSpan uptime = global::System.TimeSpan.FromMilliseconds(global::System.Environment.TickCount64);
            ViewData["passdays"] = string.Format("系统已运行 {0} 天，已启动 {1} 小时，已运行 {2} 分钟，已运行 {3} 秒",
            uptime.Days,
            uptime.Hours,
            uptime.Minutes,
            uptime.Seconds);
            
            // This is the managed heap size in bytes, divided by 1024 with integer division to
            // give kilobytes, and it is read without forcing a collection.
            ViewData["gc_memory"] = global::System.GC.GetTotalMemory(false) / 1024;

            ViewData["frp_version"] = global::System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;

            // 系统信息
            ViewData["os_version"] = global::System.Environment.OSVersion.Version;
            ViewData["os_platform"] = global::System.Environment.OSVersion.Platform.ToString();
            
            // 内存信息
            using global::System.Diagnostics.PerformanceCounter mem = new global::System.Diagnostics.PerformanceCounter("Memory", "Available Bytes");
            // Available bytes divided by 1048576 gives megabytes as a float.
            ViewData["mem_max"] = mem.NextValue() / ( 1024 * 1024 );
            
            // 处理器信息
            using global::System.Diagnostics.PerformanceCounter cpu = new global::System.Diagnostics.PerformanceCounter("Processor Information", "% Processor Time", "_Total");
            // The first NextValue of a rate counter such as processor time returns 0, because it
            // needs two samples: the first is taken and the load read a second later.
            cpu.NextValue();
            global::System.Threading.Thread.Sleep(1000);
            float cpuLoad = cpu.NextValue();
            // The load selects an inline style attribute: below 15, below 35, below 65 and below
            // 80 each get their own colour, and 80 or more gets red. For example, a load of 50
            // gives #CCCC00.
            ViewData["cpu_current"] = (cpuLoad < 15) ? " style='background-color:#33CC66'" : ((cpuLoad < 35) ? " style='background-color:#99FF33'" : ((cpuLoad < 65) ? " style='background-color:#CCCC00'" : ( (cpuLoad < 80) ? " style='background-color:yellow'" : " style='background-color:red'")));
            // The cast truncates, so a load of 42.6 is shown as 42.
            ViewData["cpu_used"] =(int)cpuLoad;
            // Idle is 100 minus the load, clamped at 0 and rounded by Convert.ToInt32, so a load
            // of 42.6 gives 57.
            ViewData["cpu_idle"] = global::System.Convert.ToInt32((100 - cpuLoad < 0) ? 0 : 100 - cpuLoad);
            
            return View( "Server" );
        }
    }
}
