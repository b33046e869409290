/*
 * Validates a CPF number by recomputing its two check digits from the digits before them.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents

{
    public class Validacoes
    {
        public static bool ValidaCPF(String vrCPF)
        {
            // Only dots and hyphens are removed. Any other non-digit makes int.Parse throw, and a
            // null argument throws too.
            string valor = vrCPF.Replace(".", "");
            valor = valor.Replace("-", "");
            if (valor.Length != 11) return false;


            bool igual = true;
            for (int i = 1; i < 11 && igual; i++)
                if (valor[i] != valor[0])
                    igual = false;

            // Numbers made of one repeated digit are rejected, as is this one specific sequence,
            // whatever their check digits.
            if (igual || valor == "12345678909") return false;

            int[] numeros = new int[11];

            for (int i = 0; i < 11; i++)
                numeros[i] = int.Parse(
                  valor[i].ToString());

            // Weights run from 10 down to 2 over the first nine digits. A remainder of 0 or 1
            // requires digit 0; otherwise the digit must be 11 minus the remainder. For 111444777,
            // the sum is 162, 162 % 11 = 8, so the check digit is 3.
            int soma = 0;
            for (int i = 0; i < 9; i++)
                soma += (10 - i) * numeros[i];

            int resultado = soma % 11;

            if (resultado == 1 || resultado == 0)
            {
                if (numeros[9] != 0)
                    return false;
            }
            else if (numeros[9] != 11 - resultado)
                return false;

            // The same rule is applied again with weights 11 down to 2 over ten digits. For
            // 1114447773, the sum is 204, 204 % 11 = 6, so the digit is 5.
            soma = 0;
            for (int i = 0; i < 10; i++)
                soma += (11 - i) * numeros[i];

            resultado = soma % 11;

            if (resultado == 1 || resultado == 0)
            {
                if (numeros[10] != 0)
                    return false;
            }
            else
                if (numeros[10] != 11 - resultado)
                return false;

            return true;
        }
    }
}
