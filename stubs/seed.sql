-- First rows of the stand-in's Raldaren database (loaded by start.sh into an empty one):
-- the web user "admin", password "prinovel" (stored as HandleThePassword.Crypt makes it),
-- holding every Modulos code.
INSERT INTO "TB_USER" ("USERID", "REGISTRO", "USERLOGIN", "USERPASS", "USERNOME", "USERNIVEL")
VALUES (1, 1001, 'admin', '2E028194DEDAF52276C86FD76E397BF016630F366EED489C73273FF05DF7C306', 'Administrador', 1);

INSERT INTO "PermissaoUsuario" ("IdUsuario", "IdCod", "IdPermissao", "Nivel")
SELECT 1, codigo, 1, 1
FROM unnest(ARRAY[101, 102, 103, 104, 105, 106, 107, 108, 201, 301, 302]) AS codigo;
