// Stand-in for the 天天报 updater (Update.exe): the real one cannot be had here.
using System;

namespace Update
{
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("Update.exe: 天天报更新程序的替身，没有更新任何文件。");
        }
    }
}
