/*
 * Preload loads five WAV files into their own players, and each Play method plays one of them.
 * Preload must run first, because the players are null until then and a Play call would throw
 * NullReferenceException.
 */
using System;
using System.IO;
using System.Media;

namespace Application.Services
{
    /// <summary>
    /// Sons da luta: um SoundPlayer por som, carregados de Resources/Sounds ao lado do programa.
    /// </summary>
    public static class PlayerService
    {
        private static SoundPlayer _boong;
        private static SoundPlayer _mboong;
        private static SoundPlayer _hitBody;
        private static SoundPlayer _hitHead;
        private static SoundPlayer _deduction;

        public static void Preload()
        {
            _boong = Load("boong.wav");
            _mboong = Load("mboong.wav");
            _hitBody = Load("hit_body.wav");
            _hitHead = Load("hit_head.wav");
            _deduction = Load("deduction.wav");
        }

        private static SoundPlayer Load(string fileName)
        {
            // The path is built from the program's base directory, not the working directory.
            SoundPlayer player = new SoundPlayer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Sounds", fileName));
            // Reads the file synchronously now, so a missing or unreadable file fails in Preload
            // and not at the first Play.
            player.Load();
            return player;
        }

        /// <summary>Início do round.</summary>
        public static void PlayBoong() => _boong.Play();

        /// <summary>Fim do tempo.</summary>
        public static void PlayMboong() => _mboong.Play();

        public static void PlayHitBody() => _hitBody.Play();

        public static void PlayHitHead() => _hitHead.Play();

        /// <summary>Gam-jeom.</summary>
        public static void PlayDeduction() => _deduction.Play();
    }
}
